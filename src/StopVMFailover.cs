/*
 * Declares an activity that sends one VM name and an integer Result to the inherited ExecuteDebug.
 * Its display name and validation label come from Activity_ResourceText. VMName's display string
 * is checked while the workflow is prepared, and its value is read from the context each time the
 * activity runs.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class StopVMFailover : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }

        public StopVMFailover()
        {
            this.DisplayName = Activity_ResourceText.StopVMFailover_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.StopVMFailover_IP_VMName_Label, VMName_DisplayArg);
        }

        /// <summary>
        /// The inherited dictionary is cleared before VMName is added and linked under "VMName".
        /// Result follows as the last of two entries passed to ExecuteDebug.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            var scriptArgument = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            scriptArgument.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(scriptArgument);
        }
    }
}
