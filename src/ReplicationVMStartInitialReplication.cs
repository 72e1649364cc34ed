/*
 * Wraps a script step that starts the first replication for one VM. CacheMetadata requires text
 * for the VM name. Execute clears the shared run parameters, adds the evaluated name and its
 * linked item under the key "VMName", adds Result and calls ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ReplicationVMStartInitialReplication : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }



        public ReplicationVMStartInitialReplication()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationVMStartInitialReplication_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationVMStartInitialReplication_IP_VMName_Label, VMName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // The name is the sole input and is read from the context on each run, so the
            // design-time text checked earlier does not stand in for it.
            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
