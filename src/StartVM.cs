/*
 * Declares an activity that sends one VM name and an integer Result to the inherited ExecuteDebug.
 * Display name and validation label are read from Activity_ResourceText. The VM name's display
 * string is validated while the workflow is prepared, and its value is read from the context on
 * each run.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class StartVM : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }

        public StartVM()
        {
            this.DisplayName = Activity_ResourceText.StartVM_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.StartVM_IP_VMName_Label, VMName_DisplayArg);
        }

        /// <summary>
        /// The list always holds two entries, VMName then Result. The inherited dictionary is
        /// cleared first so no linked object from a previous run remains.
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
