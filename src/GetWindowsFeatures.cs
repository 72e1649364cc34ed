/*
 * Defines a workflow activity that passes three things to the inherited ExecuteDebug runner: the
 * inherited AssemblyName input, an AvailableFeatures list formatted by Name and State, and a
 * formatted Result code.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class GetWindowsFeatures : ScriptActivity
    {
        public GetWindowsFeatures()
            : base()
        {
            DisplayName = GVCommon.Activity_ResourceText.GetWindowsFeatures_DisplayName;
        }

        public OutArgument<IEnumerable<object>> AvailableFeatures { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata); // For ACtivityValidationService
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();

            // Built on every Execute, unlike the static column list used by CollectNetworkDetails.
            List<string> lOutputElements = new List<string>(new string[] { "Name", "State" });

            m_dicRunParameters.Clear();

            // AssemblyName is not declared in this class, so it comes from ScriptActivity; it is
            // the only input this activity sends.
            parameters.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            parameters.Add(new ScriptArgument("AvailableFeatures", typeof(IEnumerable<object>), context, AvailableFeatures, false, new ResultsFormatterDic(lOutputElements, "object")));
            // Only Result gets a ResultFormatterString here, named "Results" and typed as Object.
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false, new ResultFormatterString("Results", ResultFormatterString.StringResultType.Object)));

            ExecuteDebug(parameters);
        }
    }
}
