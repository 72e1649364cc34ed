/*
 * Wraps a script step that suspends replication for all VMs or for one named VM. The switch
 * defaults to false, and the name check in CacheMetadata applies only while the switch is that
 * plain literal. Execute hands the switch, the name, its linked item and Result to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationVMSuspendReplication : ScriptActivity
    {
        public InArgument<bool> SuspendForAllVMS { get; set; }

        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }


        public ReplicationVMSuspendReplication()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationVMSuspendReplication_DisplayName;
            SuspendForAllVMS = false;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Text comparison against "False" works for the literal set in the constructor; any
            // other binding skips validation of the name.
            if (SuspendForAllVMS != null && "False".Equals(SuspendForAllVMS.Expression.ToString()))
            {
                ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationVMSuspendReplication_IP_VMName_Label, VMName_DisplayArg);
            }
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            dInLineArgCollection.Add(new ScriptArgument("SuspendForAllVMS", typeof(bool), SuspendForAllVMS.Get(context), SuspendForAllVMS.Direction.ToString(), true));

            // Passed whichever way the switch is set, with the final flag false as in the resume
            // and stop activities.
            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), false));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
