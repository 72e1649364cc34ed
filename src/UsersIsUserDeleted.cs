/*
 * Workflow activity that sends an admin user name, an admin password and an email address to a
 * script and collects several outputs. CacheMetadata requires the designer text of all three
 * inputs. At run time the stored password is decrypted with EncryptUtil before it is added, each
 * input's _Item object is registered under the argument's name, and the script is started through
 * Execute64bit rather than the ExecuteDebug used by sibling activities such as Math.
 */
using System.Activities;
using System.Collections.Generic;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Validation;
using System.ComponentModel;
using System.Collections;
using GVCommon;
using System.Management.Automation.Runspaces;
using log4net;
using System.Security;

namespace PolicyExecutor
{
    public sealed class UsersIsUserDeleted : ScriptActivity
    {
        public UsersIsUserDeleted()
            : base()
        {
            DisplayName = Activity_ResourceText.UsersIsUserDeleted_DisplayName;
        }

        public string SOffice365AdminUsername_DisplayArg
        {
            get;
            set;
        }

        public InArgument<string> SOffice365AdminUsername
        {
            get;
            set;
        }

        public string SOffice365AdminUsername_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> SOffice365AdminUsername_Item
        {
            get;
            set;
        }

        public string SOffice365AdminPassword_DisplayArg
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the password in its stored form; Execute casts it to string and decrypts it only
        /// when building the script arguments.
        /// </summary>
        public InArgument<Password> SOffice365AdminPassword
        {
            get;
            set;
        }

        public string SOffice365AdminPassword_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> SOffice365AdminPassword_Item
        {
            get;
            set;
        }

        public string EmailAddress_DisplayArg
        {
            get;
            set;
        }

        public InArgument<string> EmailAddress
        {
            get;
            set;
        }

        public string EmailAddress_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> EmailAddress_Item
        {
            get;
            set;
        }
             
        /// <summary>
        /// Conditional, OutPut_64, ResultString, Results_x64 and the inherited Result are all bound
        /// as outputs in Execute; Results_x64 takes a sequence of dynamic objects.
        /// </summary>
        public OutArgument<string> Conditional
        {
            get;
            set;
        }

        /// <summary>
        /// OUTPUT
        /// </summary>                                                                 
        public OutArgument<System.Collections.Generic.IEnumerable<dynamic> > Results_x64
        {
            get;
            set;
        }                 

        public OutArgument<string> OutPut_64
        {
            get;
            set;
        }

        public OutArgument<string> ResultString
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // All three required checks use the _DisplayArg text, so an input counts as set when
            // the designer field holds text, and a missing one is reported with its resource-text
            // label.
            ValidateRequiredString(metadata, Activity_ResourceText.UsersIsUserDeleted_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);

            ValidateRequiredString(metadata, Activity_ResourceText.UsersIsUserDeleted_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);

            ValidateRequiredString(metadata, Activity_ResourceText.UsersIsUserDeleted_IP_EmailAddress_Label, EmailAddress_DisplayArg);           
        }
 
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listArguments = new List<ScriptArgument>();
                   
            // Emptied before the linked objects of this run are registered, so values from an
            // earlier run do not remain.
            m_dicRunParameters.Clear();

            listArguments.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

            // Decryption happens here at run time rather than at design time; this call also
            // passes an extra false flag that the other inputs do not.
            listArguments.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), 
                SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            listArguments.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), EmailAddress.Get(context), EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));

            // OUTPUT            
            listArguments.Add(new ScriptArgument("Conditional",           typeof(string), context, Conditional, false));
            listArguments.Add(new ScriptArgument("OutPut_64",             typeof(string), context, OutPut_64, false));
            listArguments.Add(new ScriptArgument("ResultString",          typeof(string), context, ResultString, false));
            listArguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<dynamic> ), context, Results_x64, false));
            listArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // Unlike ExecuteDebug in the sibling activities, the arguments go to Execute64bit with
            // no runspace type and XML as the requested output type.
            Execute64bit(listArguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
        }
    }
}
