/*
 * Takes admin credentials and an email address, then binds about thirty typed output arguments,
 * one per statistic, plus the general console, result-text and table outputs. All of them go to
 * Execute64bit in one ScriptArgument list. CacheMetadata checks the three required inputs through
 * their DisplayArg strings. Execute clears m_dicRunParameters, adds each input with its _Item
 * override through AddLinkedOjbect, and then adds every output. Each output is added with a
 * literal name equal to its property name and with a declared type equal to the property's type
 * argument. The single Execute64bit call comes last.
 */
#region
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management.Automation;
using System.Xml;
#endregion

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed. Most of its size is the flat list of statistic outputs, and each one has a matching
    /// entry in Execute.
    /// </summary>
    public sealed class Office365GetUserLogonStatistics : ScriptActivity
    {
        #region "Input Properties"
		[Category("1.Input")]
		[DisplayName("SOffice365 Admin username")]
		[Description("The Office365 Admin username.")]
		[RequiredArgument]
		public InArgument<string> SOffice365AdminUsername { get; set; }
		/// <summary>
		/// CacheMetadata validates this design-time string, because runtime values cannot be read
		/// while metadata is cached.
		/// </summary>
		public string SOffice365AdminUsername_DisplayArg { get; set; }
		/// <summary>
		/// Overrides here use the plain "Input" category, not "1.Input", so they sit in their own
		/// designer group. They are still marked RequiredArgument, so each must be bound.
		/// </summary>
		[Category("Input")]
		[DisplayName("?SOffice365 Admin username")]
		[Description("Specify a linked value to override the SOffice365 Admin username.")]
		[DefaultValue(null)]
        [RequiredArgument]
		public InArgument<dynamic> SOffice365AdminUsername_Item { get; set; }
		/// <summary>
		/// Passed as the second parameter of the username ScriptArgument.
		/// </summary>
		public string SOffice365AdminUsername_ItemProp { get; set; }
		
		[Category("1.Input")]
		[DisplayName("SOffice365 Admin password")]
		[Description("The Office365 Admin user password.")]
		[RequiredArgument]
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		public string SOffice365AdminPassword_DisplayArg { get; set; }
		/// <summary>
		/// The display names of the overrides carry different prefixes ("?", "?3", "?4"), which
		/// affects how they sort in the designer.
		/// </summary>
		[Category("Input")]
		[DisplayName("?3 SOffice365 Admin password")]
		[Description("Specify a item value to override the SOffice365 Admin password.")]
		[DefaultValue(null)]
        [RequiredArgument]
		public InArgument<dynamic> SOffice365AdminPassword_Item { get; set; }
		/// <summary>
		/// Passed as the second parameter of the password ScriptArgument.
		/// </summary>
		public string SOffice365AdminPassword_ItemProp { get; set; }
		
		[Category("1.Input")]
		[DisplayName("Email address")]
		[Description("Email address of user to return logon statistics for. Technically a GUID is also accepted.")]
		[RequiredArgument]
		public InArgument<string> EmailAddress { get; set; }
		/// <summary>
		/// Checked by the third ValidateRequiredString call under the email label resource.
		/// </summary>
		public string EmailAddress_DisplayArg { get; set; }
		[Category("Input")]
		[DisplayName("?4 Email address")]
		[Description("Specify a linked value to override the Email address.")]
		[DefaultValue(null)]
        [RequiredArgument]
		public InArgument<dynamic> EmailAddress_Item { get; set; }
		/// <summary>
		/// Passed as the second parameter of the EmailAddress ScriptArgument, next to the bound
		/// address value.
		/// </summary>
		public string EmailAddress_ItemProp { get; set; }
		        #endregion

        #region "Input Properties Not Used"
        
        
        
        #endregion

        #region "Output Properties"
		/// <summary>
		/// The statistic outputs below are all bound in Execute under literal names that equal the
		/// property names. Renaming a property does not rename its binding string, so change both
		/// together.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("RunspaceId")]
		[Description("The data returned by the object.")]
		public OutArgument<string> RunspaceId { get; set; }

		/// <summary>
		/// Typed int. Its Execute entry uses typeof(int), and the two must stay in step if the type
		/// changes.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("AdapterSpeed")]
		[Description("The data returned by the object.")]
		public OutArgument<int> AdapterSpeed { get; set; }

		[Category("3.Output")]
		[DisplayName("ClientIPAddress")]
		[Description("The data returned by the object.")]
		public OutArgument<string> ClientIPAddress { get; set; }

		[Category("3.Output")]
		[DisplayName("ClientMode")]
		[Description("The data returned by the object.")]
		public OutArgument<string> ClientMode { get; set; }

		[Category("3.Output")]
		[DisplayName("ClientName")]
		[Description("The data returned by the object.")]
		public OutArgument<string> ClientName { get; set; }

		[Category("3.Output")]
		[DisplayName("ClientVersion")]
		[Description("The data returned by the object.")]
		public OutArgument<string> ClientVersion { get; set; }

		/// <summary>
		/// Typed string, while LocaleID below is typed int. Each property's Execute entry repeats
		/// its own type.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("CodePage")]
		[Description("The data returned by the object.")]
		public OutArgument<string> CodePage { get; set; }

		/// <summary>
		/// CurrentOpenAttachments, CurrentOpenFolders and CurrentOpenMessages are all int outputs,
		/// bound one after another in Execute in the same order as declared here.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("CurrentOpenAttachments")]
		[Description("The data returned by the object.")]
		public OutArgument<int> CurrentOpenAttachments { get; set; }

		[Category("3.Output")]
		[DisplayName("CurrentOpenFolders")]
		[Description("The data returned by the object.")]
		public OutArgument<int> CurrentOpenFolders { get; set; }

		[Category("3.Output")]
		[DisplayName("CurrentOpenMessages")]
		[Description("The data returned by the object.")]
		public OutArgument<int> CurrentOpenMessages { get; set; }

		/// <summary>
		/// Each of the operation-count outputs is an int, and each is bound separately with
		/// typeof(int).
		/// </summary>
		[Category("3.Output")]
		[DisplayName("FolderOperationCount")]
		[Description("The data returned by the object.")]
		public OutArgument<int> FolderOperationCount { get; set; }

		[Category("3.Output")]
		[DisplayName("FullMailboxDirectoryName")]
		[Description("The data returned by the object.")]
		public OutArgument<string> FullMailboxDirectoryName { get; set; }

		[Category("3.Output")]
		[DisplayName("FullUserDirectoryName")]
		[Description("The data returned by the object.")]
		public OutArgument<string> FullUserDirectoryName { get; set; }

		[Category("3.Output")]
		[DisplayName("HostAddress")]
		[Description("The data returned by the object.")]
		public OutArgument<string> HostAddress { get; set; }

		/// <summary>
		/// Typed DateTime, and bound with typeof(DateTime), as LogonTime is.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("LastAccessTime")]
		[Description("The data returned by the object.")]
		public OutArgument<DateTime> LastAccessTime { get; set; }

		[Category("3.Output")]
		[DisplayName("Latency")]
		[Description("The data returned by the object.")]
		public OutArgument<int> Latency { get; set; }

		[Category("3.Output")]
		[DisplayName("LocaleID")]
		[Description("The data returned by the object.")]
		public OutArgument<int> LocaleID { get; set; }

		/// <summary>
		/// Typed DateTime. Its Execute entry uses the same type.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("LogonTime")]
		[Description("The data returned by the object.")]
		public OutArgument<DateTime> LogonTime { get; set; }

		[Category("3.Output")]
		[DisplayName("MACAddress")]
		[Description("The data returned by the object.")]
		public OutArgument<string> MACAddress { get; set; }

		[Category("3.Output")]
		[DisplayName("MessagingOperationCount")]
		[Description("The data returned by the object.")]
		public OutArgument<int> MessagingOperationCount { get; set; }

		[Category("3.Output")]
		[DisplayName("OtherOperationCount")]
		[Description("The data returned by the object.")]
		public OutArgument<int> OtherOperationCount { get; set; }

		[Category("3.Output")]
		[DisplayName("ProgressOperationCount")]
		[Description("The data returned by the object.")]
		public OutArgument<int> ProgressOperationCount { get; set; }

		/// <summary>
		/// Typed int, like the operation counts, and bound with typeof(int).
		/// </summary>
		[Category("3.Output")]
		[DisplayName("RPCCallsSucceeded")]
		[Description("The data returned by the object.")]
		public OutArgument<int> RPCCallsSucceeded { get; set; }

		[Category("3.Output")]
		[DisplayName("StreamOperationCount")]
		[Description("The data returned by the object.")]
		public OutArgument<int> StreamOperationCount { get; set; }

		[Category("3.Output")]
		[DisplayName("TableOperationCount")]
		[Description("The data returned by the object.")]
		public OutArgument<int> TableOperationCount { get; set; }

		[Category("3.Output")]
		[DisplayName("TotalOperationCount")]
		[Description("The data returned by the object.")]
		public OutArgument<int> TotalOperationCount { get; set; }

		[Category("3.Output")]
		[DisplayName("TransferOperationCount")]
		[Description("The data returned by the object.")]
		public OutArgument<int> TransferOperationCount { get; set; }

		/// <summary>
		/// UserName, Windows2000Account, ApplicationId and SessionId are string outputs, bound in
		/// this same order in Execute.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("UserName")]
		[Description("The data returned by the object.")]
		public OutArgument<string> UserName { get; set; }

		[Category("3.Output")]
		[DisplayName("Windows2000Account")]
		[Description("The data returned by the object.")]
		public OutArgument<string> Windows2000Account { get; set; }

		[Category("3.Output")]
		[DisplayName("ApplicationId")]
		[Description("The data returned by the object.")]
		public OutArgument<string> ApplicationId { get; set; }

		[Category("3.Output")]
		[DisplayName("SessionId")]
		[Description("The data returned by the object.")]
		public OutArgument<string> SessionId { get; set; }

		[Category("3.Output")]
		[DisplayName("ServerName")]
		[Description("The data returned by the object.")]
		public OutArgument<string> ServerName { get; set; }

		[Category("3.Output")]
		[DisplayName("DatabaseName")]
		[Description("The data returned by the object.")]
		public OutArgument<string> DatabaseName { get; set; }

		/// <summary>
		/// Identity, MapiIdentity and OriginatingServer are plain string outputs, even where the
		/// values look like structured identifiers.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("Identity")]
		[Description("The data returned by the object.")]
		public OutArgument<string> Identity { get; set; }

		[Category("3.Output")]
		[DisplayName("MapiIdentity")]
		[Description("The data returned by the object.")]
		public OutArgument<string> MapiIdentity { get; set; }

		[Category("3.Output")]
		[DisplayName("OriginatingServer")]
		[Description("The data returned by the object.")]
		public OutArgument<string> OriginatingServer { get; set; }

		/// <summary>
		/// The only bool output. Its Execute entry declares typeof(bool).
		/// </summary>
		[Category("3.Output")]
		[DisplayName("IsValid")]
		[Description("The data returned by the object.")]
		public OutArgument<bool> IsValid { get; set; }


		/// <summary>
		/// The "2.Output" category groups this output with ResultString, apart from the "3.Output"
		/// statistics.
		/// </summary>
		[Category("2.Output")]
		[DisplayName("Console Output")]
		[Description("PowerShell Console output text.")]
		public OutArgument<string> OutPut_64 { get; set; }


		[Category("2.Output")]
		[DisplayName("Result Output")]
		[Description("PowerShell Result output text.")]
		public OutArgument<string> ResultString { get; set; }

		/// <summary>
		/// Added last in Execute, after the inherited Result binding.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("Result Table")]
		[Description("PowerShell Result output values.")]
		public OutArgument<IEnumerable<dynamic>> Results_x64 { get; set; }

        #endregion

        #region "Constructor, Validation, and Execute"
        public Office365GetUserLogonStatistics() 
        {
            // The display name is read from resource text.
            this.DisplayName = GVCommon.Activity_ResourceText.Office365GetUserLogonStatistics_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call comes first, and the three required-input checks follow in the same
            // order as the inputs are declared.
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetUserLogonStatistics_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetUserLogonStatistics_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetUserLogonStatistics_IP_EmailAddress_Label, EmailAddress_DisplayArg);
            

        }

        protected override void Execute(NativeActivityContext context)
		{
		  List<ScriptArgument> oPSParms = new List<ScriptArgument>();
          // Cleared before any argument is gathered, so the dictionary is empty at the start of
          // every run.
          m_dicRunParameters.Clear();

          // Reads the bound username from this run's context. The direction is passed as the
          // string form of the argument's Direction.
          oPSParms.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(),true));
          AddLinkedOjbect("SOffice365AdminUsername",SOffice365AdminUsername_Item.Get(context));
          
          // Only the decrypted password goes into the list, with typeof(Password) kept as the
          // declared type and an extra trailing false that the other inputs do not take.
          oPSParms.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(),true,false));
          AddLinkedOjbect("SOffice365AdminPassword",SOffice365AdminPassword_Item.Get(context));
          
          // Built like the username entry, and followed by the registration of its _Item override
          // under the same name.
          oPSParms.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), EmailAddress.Get(context), EmailAddress.Direction.ToString(),true));
          AddLinkedOjbect("EmailAddress",EmailAddress_Item.Get(context));
          
		  // Output bindings start here. Each gets the context and its OutArgument instead of a
		  // value, so results are written back after the script runs.
		  oPSParms.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
		  
		  // Binding order follows the property declarations, from RunspaceId through IsValid.
		  oPSParms.Add(new ScriptArgument("RunspaceId", typeof(string), context, RunspaceId, false));
		  
		  oPSParms.Add(new ScriptArgument("AdapterSpeed", typeof(int), context, AdapterSpeed, false));
		  
		  oPSParms.Add(new ScriptArgument("ClientIPAddress", typeof(string), context, ClientIPAddress, false));
		  
		  oPSParms.Add(new ScriptArgument("ClientMode", typeof(string), context, ClientMode, false));
		  
		  oPSParms.Add(new ScriptArgument("ClientName", typeof(string), context, ClientName, false));
		  
		  oPSParms.Add(new ScriptArgument("ClientVersion", typeof(string), context, ClientVersion, false));
		  
		  oPSParms.Add(new ScriptArgument("CodePage", typeof(string), context, CodePage, false));
		  
		  oPSParms.Add(new ScriptArgument("CurrentOpenAttachments", typeof(int), context, CurrentOpenAttachments, false));
		  
		  oPSParms.Add(new ScriptArgument("CurrentOpenFolders", typeof(int), context, CurrentOpenFolders, false));
		  
		  oPSParms.Add(new ScriptArgument("CurrentOpenMessages", typeof(int), context, CurrentOpenMessages, false));
		  
		  oPSParms.Add(new ScriptArgument("FolderOperationCount", typeof(int), context, FolderOperationCount, false));
		  
		  oPSParms.Add(new ScriptArgument("FullMailboxDirectoryName", typeof(string), context, FullMailboxDirectoryName, false));
		  
		  oPSParms.Add(new ScriptArgument("FullUserDirectoryName", typeof(string), context, FullUserDirectoryName, false));
		  
		  oPSParms.Add(new ScriptArgument("HostAddress", typeof(string), context, HostAddress, false));
		  
		  // The declared type is DateTime, the same as the property's, so the value written back
		  // has to be a DateTime.
		  oPSParms.Add(new ScriptArgument("LastAccessTime", typeof(DateTime), context, LastAccessTime, false));
		  
		  oPSParms.Add(new ScriptArgument("Latency", typeof(int), context, Latency, false));
		  
		  oPSParms.Add(new ScriptArgument("LocaleID", typeof(int), context, LocaleID, false));
		  
		  oPSParms.Add(new ScriptArgument("LogonTime", typeof(DateTime), context, LogonTime, false));
		  
		  oPSParms.Add(new ScriptArgument("MACAddress", typeof(string), context, MACAddress, false));
		  
		  oPSParms.Add(new ScriptArgument("MessagingOperationCount", typeof(int), context, MessagingOperationCount, false));
		  
		  oPSParms.Add(new ScriptArgument("OtherOperationCount", typeof(int), context, OtherOperationCount, false));
		  
		  oPSParms.Add(new ScriptArgument("ProgressOperationCount", typeof(int), context, ProgressOperationCount, false));
		  
		  oPSParms.Add(new ScriptArgument("RPCCallsSucceeded", typeof(int), context, RPCCallsSucceeded, false));
		  
		  oPSParms.Add(new ScriptArgument("StreamOperationCount", typeof(int), context, StreamOperationCount, false));
		  
		  oPSParms.Add(new ScriptArgument("TableOperationCount", typeof(int), context, TableOperationCount, false));
		  
		  oPSParms.Add(new ScriptArgument("TotalOperationCount", typeof(int), context, TotalOperationCount, false));
		  
		  oPSParms.Add(new ScriptArgument("TransferOperationCount", typeof(int), context, TransferOperationCount, false));
		  
		  oPSParms.Add(new ScriptArgument("UserName", typeof(string), context, UserName, false));
		  
		  oPSParms.Add(new ScriptArgument("Windows2000Account", typeof(string), context, Windows2000Account, false));
		  
		  oPSParms.Add(new ScriptArgument("ApplicationId", typeof(string), context, ApplicationId, false));
		  
		  oPSParms.Add(new ScriptArgument("SessionId", typeof(string), context, SessionId, false));
		  
		  oPSParms.Add(new ScriptArgument("ServerName", typeof(string), context, ServerName, false));
		  
		  oPSParms.Add(new ScriptArgument("DatabaseName", typeof(string), context, DatabaseName, false));
		  
		  oPSParms.Add(new ScriptArgument("Identity", typeof(string), context, Identity, false));
		  
		  oPSParms.Add(new ScriptArgument("MapiIdentity", typeof(string), context, MapiIdentity, false));
		  
		  oPSParms.Add(new ScriptArgument("OriginatingServer", typeof(string), context, OriginatingServer, false));
		  
		  // The last statistic binding. The entries after it are the general result outputs that
		  // the other activities here also bind.
		  oPSParms.Add(new ScriptArgument("IsValid", typeof(bool), context, IsValid, false));
		  
		  oPSParms.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
		  
		  // Result is not declared in this class, so it comes from ScriptActivity. It is bound
		  // with typeof(int).
		  oPSParms.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
		  
		  oPSParms.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<dynamic>), context, Results_x64, false));
		  
          // Runs once, after every input and output is in the list, with RunspaceType.rtNone and
          // OutputType.Xml.
          Execute64bit(oPSParms, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
		}
        #endregion
    }
}
