using System.Activities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity with no inputs; its only output is the integer Result returned by the script.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Powershell64")]
    public sealed class DisconnectAllRemoteSessions : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DisconnectAllRemoteSessions()
            : base()
        {
            DisplayName = Activity_ResourceText.DisconnectAllRemoteSessions_DisplayName;
        }

        #region Properties
        #endregion

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // Out:
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            // The child's output comes back through OutPut_64.
            arguments.Add(new ScriptArgument { Name = "OutPut_64" });

			// Requests XML output, so that the child's Hashtable (with Result) comes back, and no
			// runspace type.
			Execute64bit(arguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);

        }
    }
}
