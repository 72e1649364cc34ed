using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// Used to install Windows Defender
    /// </summary>
    public sealed class InstallWindowsDefender : ScriptActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstallWindowsDefender"/> class.
        /// </summary>
        public InstallWindowsDefender()
        {
            // Takes no inputs. The script receives only the Result binding.
            this.DisplayName = GVCommon.Activity_ResourceText.InstallWindowsDefender_DisplayName;
        }

        /// <summary>
        /// <see cref="M:System.Activities.CodeActivity.CacheMetadata(CodeActivityMetadata)"/>
        /// </summary>
        /// <param name="metadata"></param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // There is nothing to validate beyond the base class checks.
            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// <see cref="M:System.Activities.NativeActivity`1.Execute(NativeActivityContext)"/>
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(NativeActivityContext context)
        {
            // m_dicRunParameters is not cleared here, unlike in the firewall and guest activities.
            List<ScriptArgument> argList = new List<ScriptArgument>();

            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(argList);
        }
    }
}
