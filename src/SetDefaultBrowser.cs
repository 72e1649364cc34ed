/*
 * Defines a workflow activity that sends one required Browser string, plus a Result code binding,
 * to the inherited ExecuteDebug runner.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class SetDefaultBrowser : ScriptActivity
    {
        public SetDefaultBrowser()
            : base()
        {
            DisplayName = GVCommon.Activity_ResourceText.SetDefaultBrowser_DisplayName;
        }

        [RequiredArgument]
        public InArgument<string> Browser { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata); // For ACtivityValidationService
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // The value is sent under the name "DefaultBrowser", not "Browser", the same name
            // GetDefaultBrowser uses for its output; RequiredArgument makes workflow validation
            // report an error while Browser is unbound.
            parameters.Add(new ScriptArgument("DefaultBrowser", typeof(string), Browser.Get(context), Browser.Direction.ToString(), true));
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(parameters);
        }
    }
}
