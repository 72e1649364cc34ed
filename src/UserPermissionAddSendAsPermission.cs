/*
 * Packages two connection fields and two item-backed string inputs as ScriptArgument objects and
 * passes them to the inherited Execute64bit method. There is no access-rights input and no
 * constructor default beyond the display name. CacheMetadata checks all four inputs' display
 * strings. In Execute each input is read from the context and paired with an AddLinkedOjbect call
 * under the same key, and three hidden outputs plus the inherited Result follow.
 */
using CloudSAAS.Shared.ParameterDesignerModel;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class UserPermissionAddSendAsPermission : ScriptActivity
    {

        public UserPermissionAddSendAsPermission()
        {
            DisplayName = Activity_ResourceText.UserPermissionAddSendAsPermission_DisplayName;
        }

        /// <summary>
        /// A connection field. It has RequiredArgumentRoot, and CacheMetadata checks its display
        /// string.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddSendAsPermission_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserPermissionAddSendAsPermission IP SOffice365 Admin Username")]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddSendAsPermission_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        /// <summary>
        /// The _Item value goes to AddLinkedOjbect and the _ItemProp string into the
        /// ScriptArgument, both under the name SOffice365AdminUsername.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Typed as Password. Execute hands its value to EncryptUtil.Decrypt before building the
        /// argument.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddSendAsPermission_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserPermissionAddSendAsPermission IP SOffice365 Admin Password")]
        [ParameterProperties(ParameterTemplateType.CommonPasswordTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddSendAsPermission_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        /// <summary>
        /// Has no RequiredArgumentRoot, but CacheMetadata still checks EmailOfMailbox_DisplayArg,
        /// so the input cannot be left blank.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddSendAsPermission_IP_EmailOfMailbox_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> EmailOfMailbox { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddSendAsPermission_IP_EmailOfMailbox_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string EmailOfMailbox_DisplayArg { get; set; }
        public InArgument<object> EmailOfMailbox_Item { get; set; }
        public string EmailOfMailbox_ItemProp { get; set; }

        /// <summary>
        /// Follows the same four-member pattern, and CacheMetadata checks its display string too.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddSendAsPermission_IP_EmailOfUserWhoNeedsAccess_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> EmailOfUserWhoNeedsAccess { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddSendAsPermission_IP_EmailOfUserWhoNeedsAccess_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string EmailOfUserWhoNeedsAccess_DisplayArg { get; set; }
        public InArgument<object> EmailOfUserWhoNeedsAccess_Item { get; set; }
        public string EmailOfUserWhoNeedsAccess_ItemProp { get; set; }

        /// <summary>
        /// Declared before OutPut_64 here, but Execute adds OutPut_64 first. Only the order of the
        /// Add calls shapes the list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> ResultString { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> OutPut_64 { get; set; }

        /// <summary>
        /// Like the other two hidden outputs, this one is out of IntelliSense but still bound in
        /// Execute under its own name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        /// <summary>
        /// Four checks, one per input, each using the resource label and _DisplayArg of that input.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddSendAsPermission_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddSendAsPermission_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddSendAsPermission_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddSendAsPermission_IP_EmailOfUserWhoNeedsAccess_Label, EmailOfUserWhoNeedsAccess_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            List<ScriptArgument> scriptParameters = new List<ScriptArgument>();
            // Cleared before the AddLinkedOjbect calls, so each execution begins with an empty
            // collection.
            m_dicRunParameters.Clear();

            // Inputs carry the name, item property, type, context value and direction text, which
            // is "In" for an InArgument.
            scriptParameters.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // Value passed through EncryptUtil.Decrypt, plus one more false than the other inputs.
            scriptParameters.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(string), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfMailbox", EmailOfMailbox_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_ItemProp, typeof(string), EmailOfUserWhoNeedsAccess.Get(context), EmailOfUserWhoNeedsAccess.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_Item.Get(context));

            // Outputs are given the context and the OutArgument itself, with false in the last
            // position.
            scriptParameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            scriptParameters.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            scriptParameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Result, inherited from ScriptActivity, is the final entry.
            scriptParameters.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Receives the completed list along with RunspaceType.rtNone and OutputType.Xml.
            Execute64bit(scriptParameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
