using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    /// <summary>
    /// Used to Enable Windows Firewall
    /// 2.2.60.
    /// </summary>
    public sealed class EnableWindowsFirewall : ScriptActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnableWindowsFirewall"/> class.
        /// </summary>
        public EnableWindowsFirewall()
            : base()
        {
            // Takes no inputs. The script receives only the Result binding.
            this.DisplayName = GVCommon.Activity_ResourceText.EnableWindowsFirewall_DisplayName;
        }

        #region CacheMetadata()

        /// <summary>
        /// <see cref="M:System.Activities.CodeActivity.CacheMetadata(CodeActivityMetadata)"/>
        /// </summary>
        /// <param name="metadata"></param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // There is nothing to validate beyond the base class checks.
            base.CacheMetadata(metadata);
        }

        #endregion // CacheMetadata()


        #region Execute()

        /// <summary>
        /// <see cref="M:System.Activities.NativeActivity`1.Execute(NativeActivityContext)"/>
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();

            // must clear every time, otherwise, there will be any accumulated values.
            m_dicRunParameters.Clear();

            // Result is the only argument, so the script's outcome reaches the workflow through it
            // alone.
            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(argList);
        }

        #endregion // Execute()
    }
}
