/*
 * Defines a workflow activity that sends an email by handing its inputs to a script run through
 * the ScriptActivity base. Most mail fields come as a group: a typed argument with the value,
 * display text used for design-time checks, an object argument for a linked item and an item
 * property name. CacheMetadata checks the display texts and the Port value when the workflow is
 * validated. Execute reads each value from the running context, packs them into ScriptArgument
 * entries in a fixed order, registers each linked item under the same field name, and passes the
 * list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using GVCommon;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace PolicyExecutor{
    public sealed class SendEmail : ScriptActivity {

        public InArgument<string> To { get; set; }

        public string To_DisplayArg { get; set; }

        public InArgument<object> To_Item { get; set; }

        public string To_ItemProp { get; set; }


        public InArgument<string> From { get; set; }

        public string From_DisplayArg { get; set; }

        public InArgument<object> From_Item { get; set; }

        public string From_ItemProp { get; set; }


        public InArgument<string> Subject { get; set; }

        public string Subject_DisplayArg { get; set; }

        public InArgument<object> Subject_Item { get; set; }

        public string Subject_ItemProp { get; set; }


        public InArgument<string> Body { get; set; }

        public string Body_DisplayArg { get; set; }

        public InArgument<object> Body_Item { get; set; }

        public string Body_ItemProp { get; set; }


        public InArgument<string> Host { get; set; }

        public string Host_DisplayArg { get; set; }

        public InArgument<object> Host_Item { get; set; }

        public string Host_ItemProp { get; set; }


        public InArgument<string> User { get; set; }

        public string User_DisplayArg { get; set; }

        public InArgument<object> User_Item { get; set; }

        public string User_ItemProp { get; set; }


        /// <summary>
        /// Port is the only numeric field; it holds a double while the other text fields hold
        /// strings.
        /// </summary>
        public InArgument<double> Port { get; set; }

        public string Port_DisplayArg { get; set; }

        public InArgument<object> Port_Item { get; set; }

        public string Port_ItemProp { get; set; }


        public InArgument<string> Attachment { get; set; }

        public string Attachment_DisplayArg { get; set; }

        public InArgument<object> Attachment_Item { get; set; }

        public string Attachment_ItemProp { get; set; }

        /// <summary>
        /// EnableSsl has no display text, linked item or item property companions, and the
        /// constructor defaults it to true.
        /// </summary>
        [RequiredArgument]
        public InArgument<bool> EnableSsl { get; set; }

        /// <summary>
        /// Required at design time; Execute decrypts its value before passing it to the script.
        /// </summary>
        [RequiredArgument]
        public InArgument<Password> Password { get; set; }

        public string Password_DisplayArg { get; set; }

        public InArgument<object> Password_Item { get; set; }

        public string Password_ItemProp { get; set; }


        public SendEmail()
        {
            this.DisplayName = Activity_ResourceText.SendEmail_DisplayName;
            // The bool converts implicitly to an InArgument<bool> holding a literal, so SSL stays
            // on unless the designer changes it.
            this.EnableSsl = true;
        }

        private bool IsValidEmailAddr(string emailToValidate)
        {
            return Regex.IsMatch(emailToValidate,
                    @"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            // Base metadata is registered first; the checks below only add validation errors on
            // top of it.
            base.CacheMetadata(metadata);

            // Each mandatory text field is checked by its label and display text; Attachment is
            // not checked here, so it may stay empty.
            ValidateRequiredString(metadata, Activity_ResourceText.SendEmail_IP_To_Label, To_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.SendEmail_IP_From_Label, From_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.SendEmail_IP_Subject_Label, Subject_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.SendEmail_IP_Body_Label, Body_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.SendEmail_IP_Host_Label, Host_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.SendEmail_IP_User_Label, User_DisplayArg);

            // Validate Port as an optional numeric value
            if (Port == null && null != Port_DisplayArg && !String.IsNullOrEmpty(Port_DisplayArg) && !String.IsNullOrWhiteSpace(Port_DisplayArg)) {
                // Reached only when Port is null while its display text is non-blank; for example
                // Port_DisplayArg "abc" with no Port fails, while null or whitespace-only text
                // passes without a Port.
                metadata.AddValidationError(new System.Activities.Validation.ValidationError("Send Email: Please enter a numeric value in the 'Port' field"));
            }
        }

        protected override void Execute(NativeActivityContext context) {

            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
            // Cleared before the first AddLinkedOjbect call of this run, so nothing from an
            // earlier execution of this instance remains.
            m_dicRunParameters.Clear();

            // The password value is cast to string and decrypted with EncryptUtil first; it is the
            // only entry that gets the extra trailing false flag.
            scriptArguments.Add(new ScriptArgument("Password", this.Password_ItemProp, typeof (Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            // Each ScriptArgument is followed by AddLinkedOjbect with the same field name, pairing
            // the value with its linked item.
            AddLinkedOjbect("Password", this.Password_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Host", this.Host_ItemProp, typeof (string), this.Host.Get(context), this.Host.Direction.ToString(), true));
            AddLinkedOjbect("Host", this.Host_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("User", this.User_ItemProp, typeof (string), this.User.Get(context), this.User.Direction.ToString(), true));
            AddLinkedOjbect("User", this.User_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("From", this.From_ItemProp, typeof (string), this.From.Get(context), this.From.Direction.ToString(), true));
            AddLinkedOjbect("From", this.From_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("To", this.To_ItemProp, typeof (string), this.To.Get(context), this.To.Direction.ToString(), true));
            AddLinkedOjbect("To", this.To_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Subject", this.Subject_ItemProp, typeof (string), this.Subject.Get(context), this.Subject.Direction.ToString(), true));
            AddLinkedOjbect("Subject", this.Subject_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Body", this.Body_ItemProp, typeof (string), this.Body.Get(context), this.Body.Direction.ToString(), true));
            AddLinkedOjbect("Body", this.Body_Item.Get(context));
            // With no Port text, null is passed instead of reading Port; with text, the Port value
            // read from the context is passed, and both branches declare the type as int.
            if(null != Port_DisplayArg )
            {
               scriptArguments.Add(new ScriptArgument("Port", this.Port_ItemProp, typeof(int), this.Port.Get(context), this.Port.Direction.ToString(), true));
            }
            else
             {
               scriptArguments.Add(new ScriptArgument("Port", this.Port_ItemProp, typeof(int), null, this.Port.Direction.ToString(), true));
             }
            AddLinkedOjbect("Port", this.Port_Item.Get(context));
            // Uses the overload without an item property, and no linked object is registered for
            // EnableSsl.
            scriptArguments.Add(new ScriptArgument("EnableSsl", typeof (bool), this.EnableSsl.Get(context), this.EnableSsl.Direction.ToString(), true));
            scriptArguments.Add(new ScriptArgument("Attachment", this.Attachment_ItemProp, typeof (string), this.Attachment.Get(context), this.Attachment.Direction.ToString(), true));
            AddLinkedOjbect("Attachment", this.Attachment_Item.Get(context));
            // Result is given the context and the activity's Result argument instead of a value,
            // and is declared as int.
            scriptArguments.Add(new ScriptArgument("Result", typeof (int), context, this.Result, false));

            // The complete list, ending with Result, goes to the inherited ExecuteDebug.
            ExecuteDebug(scriptArguments);
        }
    }
}
