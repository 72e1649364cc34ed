/*
 * Wraps a script step that takes one VM name and yields six replication statistics for that VM
 * plus a Result code. CacheMetadata rejects a design with no VM name text. Execute clears the
 * shared run parameters and adds the name as the single input, linking its bound item under the
 * same key. It then adds every output binding and hands the whole list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationStatisticsGetInformationforOneVM : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        /// <summary>
        /// Design-time text for the VM name; CacheMetadata validates this string, not the runtime
        /// value of VMName.
        /// </summary>
        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }


        public OutArgument<string> VirtualMachineName { get; set; }


        public OutArgument<string> ReplicationState { get; set; }


        public OutArgument<string> ReplicationHealth { get; set; }


        public OutArgument<System.DateTime> LastReplicationTime { get; set; }


        public OutArgument<long> PendingReplicationSize { get; set; }


        public OutArgument<long> MissedReplicationCount { get; set; }



        public ReplicationStatisticsGetInformationforOneVM()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationStatisticsGetInformationforOneVM_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationStatisticsGetInformationforOneVM_IP_VMName_Label, VMName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // The input carries its item-property selector, the value evaluated now from the
            // context, and the direction as text ("In").
            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            // Uses the key "VMName", the same as the argument above, so the bound item and the
            // argument share one name.
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("VirtualMachineName", typeof(string), context, VirtualMachineName, false));
            dInLineArgCollection.Add(new ScriptArgument("ReplicationState", typeof(string), context, ReplicationState, false));
            dInLineArgCollection.Add(new ScriptArgument("ReplicationHealth", typeof(string), context, ReplicationHealth, false));
            // The type given here repeats each OutArgument's type (DateTime, then long for the two
            // counters); change both together.
            dInLineArgCollection.Add(new ScriptArgument("LastReplicationTime", typeof(DateTime), context, LastReplicationTime, false));
            dInLineArgCollection.Add(new ScriptArgument("PendingReplicationSize", typeof(long), context, PendingReplicationSize, false));
            dInLineArgCollection.Add(new ScriptArgument("MissedReplicationCount", typeof(long), context, MissedReplicationCount, false));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
