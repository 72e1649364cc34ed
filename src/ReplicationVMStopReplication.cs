/*
 * Wraps a script step that stops replication for all VMs or for one named VM. The switch defaults
 * to a literal false, and the VM name text is required only while the switch keeps that literal.
 * Execute passes the switch, the name, its linked item and Result to ExecuteDebug in that order.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationVMStopReplication : ScriptActivity
    {
        public InArgument<bool> StopForAllVMS { get; set; }

        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }


        public ReplicationVMStopReplication()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationVMStopReplication_DisplayName;
            StopForAllVMS = false;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the literal false has the text "False"; a literal true, or a switch bound to a
            // variable or expression, leaves the name unchecked at design time.
            if (StopForAllVMS != null && "False".Equals(StopForAllVMS.Expression.ToString()))
            {
                ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationVMStopReplication_IP_VMName_Label, VMName_DisplayArg);
            }
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            dInLineArgCollection.Add(new ScriptArgument("StopForAllVMS", typeof(bool), StopForAllVMS.Get(context), StopForAllVMS.Direction.ToString(), true));

            // The name is added even in all-VMs mode, with its final flag false, unlike the
            // single-VM activities, which pass true.
            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), false));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
