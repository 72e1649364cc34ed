/*
 * Declares an activity that sends a VM name, a snapshot name and an integer Result, in that order,
 * to the inherited ExecuteDebug. Both names follow the pattern of value, display string, linked
 * object and item property name. Both display strings are checked at preparation time under labels
 * taken from Activity_ResourceText.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class RestoreVMSnapshot : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }
        public InArgument<string> SnapshotName { get; set; }

        public string SnapshotName_DisplayArg { get; set; }

        public InArgument<object> SnapshotName_Item { get; set; }

        public string SnapshotName_ItemProp { get; set; }

        public RestoreVMSnapshot()
        {
            this.DisplayName = Activity_ResourceText.RestoreVMSnapshot_DisplayName;
        }

        /// <summary>
        /// base.CacheMetadata runs before the two checks, so the inherited registration is done
        /// before either label is validated.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.RestoreVMSnapshot_IP_VMName_Label, VMName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.RestoreVMSnapshot_IP_SnapshotName_Label, SnapshotName_DisplayArg);
        }

        /// <summary>
        /// Each name is added and then linked under the same key it carries in the list, "VMName"
        /// then "SnapshotName". Result is appended last.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            var scriptArgument = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            scriptArgument.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("SnapshotName", SnapshotName_ItemProp, typeof(string), SnapshotName.Get(context), SnapshotName.Direction.ToString(), true));
            AddLinkedOjbect("SnapshotName", SnapshotName_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(scriptArgument);
        }
    }
}
