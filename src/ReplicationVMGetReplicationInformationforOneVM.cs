/*
 * Wraps a script step that takes one VM name and returns that VM's replication state, health and
 * mode, its primary and replica servers, the replica port and the authentication type.
 * CacheMetadata requires VM name text. Execute clears the shared run parameters and adds the name
 * and its linked item. It then adds the seven outputs and Result in a fixed order and hands the
 * list to ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ReplicationVMGetReplicationInformationforOneVM : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        /// <summary>
        /// Design-time text for the name; the required-string check in CacheMetadata runs against
        /// this, not against the VMName value.
        /// </summary>
        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }


        public OutArgument<string> ReplicationState { get; set; }


        public OutArgument<string> ReplicationHealth { get; set; }


        public OutArgument<string> ReplicationMode { get; set; }


        public OutArgument<string> PrimaryServerName { get; set; }


        public OutArgument<string> ReplicaServerName { get; set; }


        /// <summary>
        /// Read back as long, whereas ReplicationVMEnableReplication takes the port as int, so
        /// feeding one into the other needs a conversion.
        /// </summary>
        public OutArgument<long> ReplicaServerPort { get; set; }


        public OutArgument<string> AuthenticationType { get; set; }



        public ReplicationVMGetReplicationInformationforOneVM()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationVMGetReplicationInformationforOneVM_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationVMGetReplicationInformationforOneVM_IP_VMName_Label, VMName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // The only input, evaluated from the context when the activity runs and paired below
            // with the bound item under the key "VMName".
            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("ReplicationState", typeof(string), context, ReplicationState, false));
            dInLineArgCollection.Add(new ScriptArgument("ReplicationHealth", typeof(string), context, ReplicationHealth, false));
            dInLineArgCollection.Add(new ScriptArgument("ReplicationMode", typeof(string), context, ReplicationMode, false));
            dInLineArgCollection.Add(new ScriptArgument("PrimaryServerName", typeof(string), context, PrimaryServerName, false));
            dInLineArgCollection.Add(new ScriptArgument("ReplicaServerName", typeof(string), context, ReplicaServerName, false));
            // Declared as long to match the property type; change both together.
            dInLineArgCollection.Add(new ScriptArgument("ReplicaServerPort", typeof(long), context, ReplicaServerPort, false));
            dInLineArgCollection.Add(new ScriptArgument("AuthenticationType", typeof(string), context, AuthenticationType, false));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
