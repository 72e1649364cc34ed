/*
 * Runs a script that adds a user to a site. Seven inputs are packed into a list of script
 * arguments, and the list is handed to the 64-bit runner together with four output slots.
 * CacheMetadata checks the six text inputs through their display text when the workflow is built.
 * Password is instead marked as a required argument. At run time, Execute clears the shared
 * run-parameter store first, then adds each input with its linked object, then the outputs, and
 * only then starts the script.
 */
using System;
using System.Collections.Generic;
using System.Activities;           // for DisplayName
using System.ComponentModel;
using System.Windows.Markup;
using System.Management.Automation;
using System.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Xml;
using PolicyExecutionEngine;
using GVCommon;
using ICSharpCode.SharpZipLib.Zip;

namespace PolicyExecutor
{
    /// <summary>
    /// A workflow activity whose inputs each come as a group of four members: the bound value, the
    /// designer display text, a linked item object and the name of a property on that item.
    /// </summary>
    public sealed class AddUserToSite : ScriptActivity
    {

        /// <summary>
        /// The value read with Get(context) in Execute and passed on as the SiteURL script
        /// argument.
        /// </summary>
        public InArgument<string> SiteURL { get; set; }
        /// <summary>
        /// Display text that CacheMetadata hands to ValidateRequiredString under the SiteURL label;
        /// Execute never reads it.
        /// </summary>
        public string SiteURL_DisplayArg { get; set; }
        /// <summary>
        /// Read in Execute and registered under "SiteURL" through AddLinkedOjbect.
        /// </summary>
        public InArgument<object> SiteURL_Item { get; set; }
        /// <summary>
        /// Passed as the second ScriptArgument parameter beside the SiteURL value.
        /// </summary>
        public string SiteURL_ItemProp { get; set; }

        public InArgument<string> UserAlias { get; set; }
        public string UserAlias_DisplayArg { get; set; }
        public InArgument<object> UserAlias_Item { get; set; }
        public string UserAlias_ItemProp { get; set; }

        public InArgument<string> UserDisplayName { get; set; }
        public string UserDisplayName_DisplayArg { get; set; }
        public InArgument<object> UserDisplayName_Item { get; set; }
        public string UserDisplayName_ItemProp { get; set; }

        public InArgument<string> Email { get; set; }
        public string Email_DisplayArg { get; set; }
        public InArgument<object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }

        public InArgument<string> GroupName { get; set; }
        public string GroupName_DisplayArg { get; set; }
        public InArgument<object> GroupName_Item { get; set; }
        public string GroupName_ItemProp { get; set; }

        public InArgument<string> AdminName { get; set; }
        public string AdminName_DisplayArg { get; set; }
        public InArgument<object> AdminName_Item { get; set; }
        public string AdminName_ItemProp { get; set; }

        /// <summary>
        /// The workflow runtime reports a validation error when this argument is left unbound, so
        /// Password needs no ValidateRequiredString call in CacheMetadata.
        /// </summary>
        [RequiredArgument]
        public InArgument<Password> Password { get; set; }

        public string Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }

        /// <summary>
        /// These three outputs, together with the inherited Result, make up the output slots added
        /// after the inputs in Execute.
        /// </summary>
        public OutArgument<System.String> OutPut_64 { get; set; }
        public OutArgument<System.String> ResultString { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }

        public AddUserToSite()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.AddUserToSite_DisplayName;
        }

        /// <summary>
        /// The base call runs first, and then each text input's display text is checked under its
        /// resource label. Password is covered by its attribute instead.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToSite_IP_SiteURL_Label, SiteURL_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToSite_IP_UserAlias_Label, UserAlias_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToSite_IP_DisplayName_Label, UserDisplayName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToSite_IP_Email_Label, Email_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToSite_IP_GroupName_Label, GroupName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddUserToSite_IP_AdminName_Label, AdminName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared before anything is added, so linked objects from an earlier run of this same
            // activity object do not remain alongside the new ones.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("SiteURL", SiteURL_ItemProp, typeof(string), this.SiteURL.Get(context), this.SiteURL.Direction.ToString(), true));
            AddLinkedOjbect("SiteURL", SiteURL_Item.Get(context));

            // Like SiteURL, these inputs pass their ItemProp, and each gets a linked object under
            // its name.
            arguments.Add(new ScriptArgument("UserAlias", UserAlias_ItemProp, typeof(string), this.UserAlias.Get(context), this.UserAlias.Direction.ToString(), true));
            AddLinkedOjbect("UserAlias", UserAlias_Item.Get(context));

            arguments.Add(new ScriptArgument("UserDisplayName", UserDisplayName_ItemProp, typeof(string), this.UserDisplayName.Get(context), this.UserDisplayName.Direction.ToString(), true));
            AddLinkedOjbect("UserDisplayName", UserDisplayName_Item.Get(context));

            arguments.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), this.Email.Get(context), this.Email.Direction.ToString(), true));
            AddLinkedOjbect("Email", Email_Item.Get(context));

            arguments.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", GroupName_Item.Get(context));

            arguments.Add(new ScriptArgument("AdminName", AdminName_ItemProp, typeof(string), this.AdminName.Get(context), this.AdminName.Direction.ToString(), true));
            AddLinkedOjbect("AdminName", AdminName_Item.Get(context));

            // The Password value becomes a string through the implicit operator and goes through
            // EncryptUtil.Decrypt. The argument carries that result, not the stored text. It also
            // takes one more false flag than the other inputs.
            arguments.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            AddLinkedOjbect("Password", Password_Item.Get(context));

            // Outputs use the overload that takes the context and the OutArgument itself, not a
            // value already read, and none of them has an ItemProp or a linked object.
            arguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            arguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString, false));
            // Result is inherited from ScriptActivity and is not declared in this class.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            arguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));

            // The only call that runs the script, so every argument and linked object must be
            // added before it; the results come back as XML output.
            Execute64bit(arguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
        }
    }
}
