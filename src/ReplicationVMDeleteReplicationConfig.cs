/*
 * Wraps a script step that removes a VM's replication configuration. CacheMetadata requires
 * design-time text for the VM name. Execute clears the shared run parameters, passes the evaluated
 * name with its linked item under the key "VMName", adds the Result binding and calls
 * ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ReplicationVMDeleteReplicationConfig : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }



        public ReplicationVMDeleteReplicationConfig()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationVMDeleteReplicationConfig_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationVMDeleteReplicationConfig_IP_VMName_Label, VMName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // Result is the only output; the VM name is the sole input and is read from the
            // context at run time, not from the display text.
            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
