/*
 * Wraps a script step that resumes replication for all VMs or for one named VM. The all-VMs switch
 * defaults to false, and the design-time name check runs only while that switch is the literal
 * false. Execute passes the switch, the name, its linked item and Result to ExecuteDebug whichever
 * mode is set.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationVMResumeReplication : ScriptActivity
    {
        public InArgument<bool> ResumeForAllVMS { get; set; }

        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }


        public ReplicationVMResumeReplication()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationVMResumeReplication_DisplayName;
            ResumeForAllVMS = false;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Binding the switch to a variable, or to any expression other than the literal false,
            // skips the name check, because only that literal's text equals "False".
            if (ResumeForAllVMS != null && "False".Equals(ResumeForAllVMS.Expression.ToString()))
            {
                ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationVMResumeReplication_IP_VMName_Label, VMName_DisplayArg);
            }
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            dInLineArgCollection.Add(new ScriptArgument("ResumeForAllVMS", typeof(bool), ResumeForAllVMS.Get(context), ResumeForAllVMS.Direction.ToString(), true));

            // The name's final flag is false here, as in the stop and suspend activities, while
            // the single-VM activities pass true.
            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), false));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
