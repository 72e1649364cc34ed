using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    /// <summary>
    /// Used to get the status of firewall profiles
    /// 2.2.63.
    /// </summary>
    public sealed class FirewallStatus : ScriptActivity
    {
        /// <summary>
        /// Gets or sets the domain profile status.
        /// </summary>
        /// <value>The domain profile status.</value>
        public OutArgument<string> DomainStatus { get; set; }


        /// <summary>
        /// Gets or sets the private profile status.
        /// </summary>
        /// <value>The private profile status.</value>
        public OutArgument<string> PrivateStatus { get; set; }


        /// <summary>
        /// Gets or sets the public profile status.
        /// </summary>
        /// <value>The public profile status.</value>
        public OutArgument<string> PublicStatus { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="FirewallStatus"/> class.
        /// </summary>
        public FirewallStatus()
            : base()
        {
            // Reports three profile states through out arguments instead of taking inputs.
            this.DisplayName = GVCommon.Activity_ResourceText.FirewallStatus_DisplayName;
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

            // AssemblyName comes from the base class and is passed with the same extra false flag
            // used for the StartGuestOS password.
            argList.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // Each profile status is bound to its OutArgument through the context, so the script's
            // values reach the workflow.
            argList.Add(new ScriptArgument("DomainStatus", typeof(string), context, DomainStatus, false));
            argList.Add(new ScriptArgument("PrivateStatus", typeof(string), context, PrivateStatus, false));
            argList.Add(new ScriptArgument("PublicStatus", typeof(string), context, PublicStatus, false));

            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(argList);
        }

        #endregion // Execute()
    }
}
