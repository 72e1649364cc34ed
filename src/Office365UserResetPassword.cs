/*
 * Runs a script-driven password reset for a user identified by an email address, using
 * administrator credentials supplied as workflow inputs. At design time, CacheMetadata checks that
 * the four text inputs have display text. At run time, Execute collects every input and output
 * into a list of ScriptArgument objects, decrypting both password values first. It then hands the
 * list to Execute64bit, which returns XML output.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365UserResetPassword : ScriptActivity
    {
		#region Activity Input Property

		/// <summary>
		/// Each of the four text inputs comes as a group of four properties: the runtime argument,
		/// its display text, a linked item object and that item's property name.
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		public string SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string SOffice365AdminUsername_ItemProp { get; set; }

		public InArgument<Password> SOffice365AdminPassword { get; set; }
		public string SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string SOffice365AdminPassword_ItemProp { get; set; }

		public InArgument<string> EmailAddress { get; set; }
		public string EmailAddress_DisplayArg { get; set; }
		public InArgument<object> EmailAddress_Item { get; set; }
		public string EmailAddress_ItemProp { get; set; }

		public InArgument<Password> NewPassword { get; set; }
		public string NewPassword_DisplayArg { get; set; }
		public InArgument<object> NewPassword_Item { get; set; }
		public string NewPassword_ItemProp { get; set; }

		/// <summary>
		/// Unlike the other inputs, this flag is enforced through RequiredArgument rather than
		/// through ValidateRequiredString.
		/// </summary>
		[RequiredArgument]
		public InArgument<bool> ForcePassword { get; set; }

		#endregion
				
		#region Activity Ouput Property
		
		public OutArgument<string> ResultString { get; set; }
		public OutArgument<string> OutPut_64 { get; set; }
		public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

		#endregion

		public Office365UserResetPassword()
        {
            DisplayName = Activity_ResourceText.Office365UserResetPassword_DisplayName;
            // The force flag starts as true, so a new activity forces the password unless the
            // designer sets it to false.
            ForcePassword = true;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Validation passes each input's display text, not its argument value, to
            // ValidateRequiredString.
            ValidateRequiredString(metadata, Activity_ResourceText.Office365UserResetPassword_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365UserResetPassword_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365UserResetPassword_IP_EmailAddress_Label, EmailAddress_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365UserResetPassword_IP_Passsword_Label, NewPassword_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();
            // The shared run-parameter dictionary is cleared at the start of each execution so
            // that entries from an earlier run of this instance do not remain.
            m_dicRunParameters.Clear();
			
			args.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));            
			// The password argument holds an encrypted string, which is cast and decrypted before
			// it goes to the script.
			args.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));            
			args.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), this.EmailAddress.Get(context), this.EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));            
			args.Add(new ScriptArgument("NewPassword", NewPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.NewPassword.Get(context)), this.NewPassword.Direction.ToString(), true));
            AddLinkedOjbect("NewPassword", NewPassword_Item.Get(context));
			
			args.Add(new ScriptArgument("ForcePassword", typeof(bool),(object)ForcePassword.Get(context), this.ForcePassword.Direction.ToString(), true));
			// The output arguments are passed along with the context so their values can be set
			// from the script's results; Result is inherited from the base class.
			args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));			
			args.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
			args.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
			args.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
			// The call runs with no runspace type and asks for XML output.
			Execute64bit(args, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);			
        }

    }
}
