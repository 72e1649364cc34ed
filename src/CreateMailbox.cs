/*
 * Builds a workflow activity that collects first and last name, user, database, UPN, OU, a
 * password and a must-change flag, and passes them with several output slots to the inherited
 * Execute64bit call. Each input is a group of four properties sharing a prefix: the bound value,
 * its display text, a linked object and a property name. CacheMetadata checks the display texts of
 * User, DB, UPN and OU. Execute clears the inherited run-parameter dictionary, adds every input
 * with its linked item, appends the outputs and makes one call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Xml;
using System.Windows;
using System.Management.Automation;

using DataProvider;
using log4net;
using System.Security.Cryptography.X509Certificates;

using System.Activities;
using System.ComponentModel;
using System.Security.Principal;
using System.Security.Policy;
using System.Runtime.Remoting;

using System.Resources;

using System.Xml.XPath;
using System.Windows.Markup;



namespace PolicyExecutor
{
    public sealed class CreateMailbox : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> LName { get; set; }
        /// <summary>
        /// The display text is used only by the CacheMetadata checks, and LName and FName are not
        /// among them, so either may be left empty.
        /// </summary>
        public string LName_DisplayArg { get; set; }
        public InArgument<Object> LName_Item { get; set; }
        public string LName_ItemProp { get; set; }

        public InArgument<string> FName { get; set; }
        public string FName_DisplayArg { get; set; }
        public InArgument<Object> FName_Item { get; set; }
        public string FName_ItemProp { get; set; }

        public InArgument<string> User { get; set; }
        public string User_DisplayArg { get; set; }
        public InArgument<Object> User_Item { get; set; }
        public string User_ItemProp { get; set; }

        public InArgument<string> DB { get; set; }
        public string DB_DisplayArg { get; set; }
        public InArgument<Object> DB_Item { get; set; }
        public string DB_ItemProp { get; set; }

        public InArgument<string> UPN { get; set; }
        public string UPN_DisplayArg { get; set; }
        public InArgument<Object> UPN_Item { get; set; }
        public string UPN_ItemProp { get; set; }

        public InArgument<string> OU { get; set; }
        public string OU_DisplayArg { get; set; }
        public InArgument<Object> OU_Item { get; set; }
        public string OU_ItemProp { get; set; }


        /// <summary>
        /// Workflow validation reports an error when an argument marked RequiredArgument is not
        /// bound. This check is separate from the display-text checks in CacheMetadata.
        /// </summary>
        [RequiredArgument]
        public InArgument<bool> MustChangePWD { get; set; }

        /// <summary>
        /// Execute casts the bound value to string and runs it through EncryptUtil.Decrypt before
        /// it enters the argument list.
        /// </summary>
        [RequiredArgument]
        public InArgument<Password> Password { get; set; }
        public string Password_DisplayArg { get; set; }
        public InArgument<Object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }

        /* Output parameters */
        public OutArgument<String> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        /// <summary>
        /// The bool converts implicitly to an InArgument, so a new activity carries true unless the
        /// designer binds another value.
        /// </summary>
        public CreateMailbox()
        {
            //Localization	
            this.DisplayName = GVCommon.Activity_ResourceText.CreateMailbox_DisplayName;

            //Set default values
            this.MustChangePWD = true;

        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            //You must call CacheMetadata in your overriden method
            base.CacheMetadata(metadata);

            //Add validations here
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.CreateMailbox_IP_User_Label, User_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.CreateMailbox_IP_DB_Label, DB_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.CreateMailbox_IP_UPN_Label, UPN_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.CreateMailbox_IP_OU_Label, OU_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // The dictionary cleared below is inherited state. Emptying it first keeps entries
            // from an earlier execution of this instance out of this run.
            List<ScriptArgument> args = new List<ScriptArgument>();

            //Initialize the list
            m_dicRunParameters.Clear();

            //Mandatory arguments
            args.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)Password.Get(context)), Password.Direction.ToString(), true, false));
            // Password is the only input whose value is transformed before it is added, and the
            // only one built with an extra trailing false. Its linked item is still registered
            // under the same name.
            AddLinkedOjbect("Password", Password_Item.Get(context));
            args.Add(new ScriptArgument("UPN", UPN_ItemProp, typeof(string), UPN.Get(context), UPN.Direction.ToString(), true));
            AddLinkedOjbect("UPN", UPN_Item.Get(context));
            args.Add(new ScriptArgument("User", User_ItemProp, typeof(string), User.Get(context), User.Direction.ToString(), true));
            AddLinkedOjbect("User", User_Item.Get(context));
            args.Add(new ScriptArgument("FName", FName_ItemProp, typeof(string), FName.Get(context), FName.Direction.ToString(), true));
            AddLinkedOjbect("FName", FName_Item.Get(context));
            args.Add(new ScriptArgument("LName", LName_ItemProp, typeof(string), LName.Get(context), LName.Direction.ToString(), true));
            AddLinkedOjbect("LName", LName_Item.Get(context));
            args.Add(new ScriptArgument("DB", DB_ItemProp, typeof(string), DB.Get(context), DB.Direction.ToString(), true));
            AddLinkedOjbect("DB", DB_Item.Get(context));
            args.Add(new ScriptArgument("OU", OU_ItemProp, typeof(string), OU.Get(context), OU.Direction.ToString(), true));
            AddLinkedOjbect("OU", OU_Item.Get(context));
            // MustChangePWD has no item property and no linked object. It therefore uses the
            // shorter ScriptArgument constructor, and no AddLinkedOjbect call follows.
            args.Add(new ScriptArgument("MustChangePWD", typeof(bool), MustChangePWD.Get(context), MustChangePWD.Direction.ToString(), true));
            
            //Output parameters
            args.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            // Outputs pass the context and the OutArgument itself rather than a value. Result is
            // inherited from ScriptActivity, not declared in this class.
            args.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));

            // Runspace type rtNone and Xml output are passed, and every input and output above
            // goes into this single call.
            Execute64bit(args, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }

}
