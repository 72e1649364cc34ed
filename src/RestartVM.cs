/*
 * Declares an activity that sends one VM name and an integer Result to the inherited ExecuteDebug.
 * Its display name and validation label come from Activity_ResourceText. The VM name's display
 * string is checked at preparation time, and its value is read from the context on each run.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class RestartVM : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }

        public RestartVM()
        {
            this.DisplayName = Activity_ResourceText.RestartVM_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The label given to ValidateRequiredString is a resource string, while Execute names
            // the same argument with the literal "VMName".
            ValidateRequiredString(metadata, Activity_ResourceText.RestartVM_IP_VMName_Label, VMName_DisplayArg);
        }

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
