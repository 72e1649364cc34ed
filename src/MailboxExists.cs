/*
 * Defines an activity that takes admin credentials and an email address, decrypts the password,
 * and runs a list of ScriptArgument objects through Execute64bit with no runspace type and XML
 * output. The list holds the three inputs, four outputs and Result. CacheMetadata requires display
 * strings for the two credential inputs. Execute clears the inherited m_dicRunParameters and
 * registers each input's linked item under its argument name.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
	/// <summary>
	///  DataProvider:DirectoryServices
	///  Category:Mailbox
	/// </summary>
	public sealed class MailboxExists : ScriptActivity
	{
		#region Designer's Arguments

		#region ----- InArgument<string> SOffice365AdminUsername (Required):Office365 admin username -----

		/// <summary>
		/// Inputs use the four-property pattern: value, display string checked at design time,
		/// linked object item, and an item-property string passed into the ScriptArgument.
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		public string SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string SOffice365AdminUsername_ItemProp { get; set; }

		#endregion

		#region ----- InArgument<Password> SOffice365AdminPassword (Required):Office365 admin password -----

		/// <summary>
		/// The password input is typed Password rather than string; Execute casts its value to
		/// string and decrypts it before building the argument.
		/// </summary>
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		public string SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string SOffice365AdminPassword_ItemProp { get; set; }
		
		#endregion

		#region ----- InArgument<string> EmailAddress (Required):Email address -----

		public InArgument<string> EmailAddress { get; set; }
		public string EmailAddress_DisplayArg { get; set; }
		public InArgument<object> EmailAddress_Item { get; set; }
		public string EmailAddress_ItemProp { get; set; }
		
		#endregion

		#region ----- OutArgument<string> Conditional -----

		/// <summary>
		/// Conditional, OutPut_64, ResultString and Results_x64 are bare output arguments with no
		/// display or item companions, each registered in Execute under its own property name.
		/// </summary>
		public OutArgument<string> Conditional { get; set; }

		#endregion
		
		#region ----- OutArgument<string> OutPut_64 -----

		/// <summary>
		/// A string output, registered under "OutPut_64".
		/// </summary>
		public OutArgument<string> OutPut_64
		{
			get;
			set;
		}

		#endregion
		
		#region ----- OutArgument<string> ResultString -----

		public OutArgument<string> ResultString
		{
			get;
			set;
		}

		#endregion
		
		#region ----- OutArgument<IEnumerable<object>> Results_x64 -----

		/// <summary>
		/// Results_x64 is the only collection output, passed as typeof(IEnumerable&lt;object&gt;).
		/// </summary>
		public OutArgument<IEnumerable<object>> Results_x64
		{
			get;
			set;
		}

		#endregion
		
		#endregion

		#region Constructors

		public MailboxExists()
		{
			this.DisplayName = Activity_ResourceText.MailboxExists_DisplayName;
		}

		#endregion

		#region Overrides

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			// Verify Properties with no default values have values set
			base.CacheMetadata(metadata);
			
			// Validate that required arguments are not null
			ValidateRequiredString(metadata, Activity_ResourceText.MailboxExists_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
			// Only the two credential display strings are checked; EmailAddress is passed as it
			// stands.
			ValidateRequiredString(metadata, Activity_ResourceText.MailboxExists_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
		}

		protected override void Execute(NativeActivityContext context)
		{
			List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
			// Emptied on every run so an earlier Execute on this instance leaves nothing behind.
			m_dicRunParameters.Clear();

			//Required
			#region ----- Set required attributes -----
			
			lScriptArguments.Add(new ScriptArgument("SOffice365AdminUsername",
                                                     SOffice365AdminUsername_ItemProp,
                                                     typeof(string),
                                                     SOffice365AdminUsername.Get(context),
                                                     SOffice365AdminUsername.Direction.ToString(),
                                                     true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

            // The stored Password value is cast to string and passed through EncryptUtil.Decrypt,
            // so the argument carries the decrypted text while still declared as typeof(Password).
            // This call alone adds a trailing false after the usual true.
            lScriptArguments.Add(new ScriptArgument("SOffice365AdminPassword",
                                                     SOffice365AdminPassword_ItemProp,
                                                     typeof(Password),
                                                     EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)),
                                                     SOffice365AdminPassword.Direction.ToString(),
                                                     true,
                                                     false));
            // The linked item is still taken from the Password item argument and keyed by the same
            // name.
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            lScriptArguments.Add(new ScriptArgument("EmailAddress",
                                                     EmailAddress_ItemProp,
                                                     typeof(string),
                                                     EmailAddress.Get(context),
                                                     EmailAddress.Direction.ToString(),
                                                     true));
            // EmailAddress follows the plain string input pattern.
            AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));
			#endregion
			
			#region ----- Conditional -----
			
			// Outputs use the constructor taking name, type, context and OutArgument, with false
			// as the last flag.
			lScriptArguments.Add(new ScriptArgument("Conditional",
				                                     typeof(string),
				                                     context,
				                                     Conditional,
				                                     false));
			
			#endregion
			
			#region ----- OutPut_64 -----
			
			lScriptArguments.Add(new ScriptArgument("OutPut_64",
				                                     typeof(string),
				                                     context,
				                                     OutPut_64,
				                                     false));
			
			#endregion
			
			#region ----- ResultString -----
			
			lScriptArguments.Add(new ScriptArgument("ResultString",
				                                     typeof(string),
				                                     context,
				                                     ResultString,
				                                     false));
			
			#endregion
			
			#region ----- Results_x64 -----
			
			lScriptArguments.Add(new ScriptArgument("Results_x64",
				                                     typeof(IEnumerable<object>),
				                                     context,
				                                     Results_x64,
				                                     false));
			
			#endregion
			
			#region ----- Result -----
			
			lScriptArguments.Add(new ScriptArgument("Result",
				                                     typeof(int),
				                                     context,
				                                     this.Result,
				                                     false));
			
			#endregion

			// Unlike the activities that call ExecuteDebug, this one calls Execute64bit, passing
			// ExecutionEngineEnums.RunspaceType.rtNone and ScriptActivity.OutputType.Xml along
			// with the list.
			Execute64bit(lScriptArguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
		}

		#endregion
	}
}
