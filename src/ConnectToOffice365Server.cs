/*
 * Runs a script step that takes an Office 365 admin user name and password and returns one int
 * Result output. Execute first clears the inherited m_dicRunParameters. It then builds a fresh
 * list of ScriptArgument entries, links each input's _Item object through AddLinkedOjbect, and
 * hands the list to ExecuteDebug. The password is declared and passed as a plain string, with no
 * Password type and no EncryptUtil step.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Suppresses the code-analysis spelling rule CA1704 for the token Powershell64; it has no
    /// effect at run time.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Powershell64")]
    public sealed class ConnectToOffice365Server : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectToOffice365Server()
            : base()
        {
            // The designer label comes from the resource table, so each new instance starts with
            // this DisplayName.
            DisplayName = Activity_ResourceText.ConnectToOffice365Server_DisplayName;
        }

        #region Properties

		/// <summary>
		/// SOffice365AdminUsername input argument
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		public string            SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string             SOffice365AdminUsername_ItemProp { get; set; }

		/// <summary>
		/// SOffice365AdminPassword input argument
		/// </summary>
		public InArgument<string> SOffice365AdminPassword { get; set; }
		public string            SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string             SOffice365AdminPassword_ItemProp { get; set; }

        #endregion

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared before any AddLinkedOjbect call, so entries from an earlier Execute on this
            // instance do not stay in the dictionary.
            m_dicRunParameters.Clear();

			// In:
			arguments.Add(new ScriptArgument("SOffice365AdminUsername",
				SOffice365AdminUsername_ItemProp, typeof(String), SOffice365AdminUsername.Get(context),
				SOffice365AdminUsername.Direction.ToString(), true));
        	AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

			arguments.Add(new ScriptArgument("SOffice365AdminPassword",
				SOffice365AdminPassword_ItemProp, typeof(String), SOffice365AdminPassword.Get(context),
				SOffice365AdminPassword.Direction.ToString(), true, false));
        	AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            // Out:
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));

			// This goes through ExecuteDebug with only the list, and gives no runspace type or
			// output type, unlike the mailbox activities.
			ExecuteDebug(arguments);

        }
    }
}
