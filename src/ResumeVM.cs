/*
 * Declares an activity that passes one VM name and an integer Result to the inherited
 * ExecuteDebug. The display name and validation label come from Activity_ResourceText. VMName's
 * display string is checked while the workflow is prepared, and its value is read again from the
 * context on every run.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class ResumeVM : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }

        public ResumeVM()
        {
            this.DisplayName = Activity_ResourceText.ResumeVM_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.ResumeVM_IP_VMName_Label, VMName_DisplayArg);
        }

        /// <summary>
        /// Clears the inherited dictionary, adds VMName and links its object under "VMName", then
        /// appends Result before calling ExecuteDebug.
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
