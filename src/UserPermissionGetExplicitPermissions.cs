/*
 * Turns six workflow inputs into ScriptArgument objects and runs them through the inherited
 * Execute64bit method. The inputs are two connection fields, the selector
 * ACCESSTOASPECIFICMAILBOXORALL, and three item-backed strings: AccessRole, EmailAddress and
 * Mailboxtocheck. The constructor sets the selector to "Oneuserspecificmailboxanyrole", so the
 * RequiredArgument on it is met from the start. Of the non-connection inputs, only EmailAddress is
 * checked in CacheMetadata. Two visible outputs, Permission and PermissionRecordCount, go to the
 * runner together with three hidden ones and the inherited Result.
 */
using CloudSAAS.Shared.ParameterDesignerModel;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class UserPermissionGetExplicitPermissions : ScriptActivity
    {

        public UserPermissionGetExplicitPermissions()
        {
            DisplayName = Activity_ResourceText.UserPermissionGetExplicitPermissions_DisplayName;
            // Uses the implicit string-to-InArgument<string> conversion, so the selector is bound
            // at construction. Unless a designer replaces it, Execute sends
            // "Oneuserspecificmailboxanyrole".
            ACCESSTOASPECIFICMAILBOXORALL = "Oneuserspecificmailboxanyrole";
        }

        /// <summary>
        /// A connection field, marked with RequiredArgumentRoot and checked through its display
        /// string in CacheMetadata.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserPermissionGetExplicitPermissions IP SOffice365 Admin Username")]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        /// <summary>
        /// AddLinkedOjbect receives _Item and the ScriptArgument receives _ItemProp, both under the
        /// key SOffice365AdminUsername. A rename must touch both literals.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Declared as InArgument&lt;Password&gt;. Execute passes its value through
        /// EncryptUtil.Decrypt before adding it.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserPermissionGetExplicitPermissions IP SOffice365 Admin Password")]
        [ParameterProperties(ParameterTemplateType.CommonPasswordTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        /// <summary>
        /// Carries [RequiredArgument] and has no _DisplayArg, _Item or _ItemProp, so CacheMetadata
        /// does not check it and Execute never passes it to AddLinkedOjbect.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_ACCESSTOASPECIFICMAILBOXORALL_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [RequiredArgument]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        public InArgument<string> ACCESSTOASPECIFICMAILBOXORALL { get; set; }

        /// <summary>
        /// AccessRole has the full four-member pattern, but CacheMetadata does not check
        /// AccessRole_DisplayArg, so it may be left empty.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_AccessRole_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> AccessRole { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_AccessRole_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string AccessRole_DisplayArg { get; set; }
        public InArgument<object> AccessRole_Item { get; set; }
        public string AccessRole_ItemProp { get; set; }

        /// <summary>
        /// The one input besides the connection fields whose display string CacheMetadata requires.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_EmailAddress_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> EmailAddress { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_EmailAddress_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }

        /// <summary>
        /// Like AccessRole, this input is not checked in CacheMetadata. Execute still reads it and
        /// links its item.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_Mailboxtocheck_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> Mailboxtocheck { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_Mailboxtocheck_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string Mailboxtocheck_DisplayArg { get; set; }
        public InArgument<object> Mailboxtocheck_Item { get; set; }
        public string Mailboxtocheck_ItemProp { get; set; }

        /// <summary>
        /// Permission and PermissionRecordCount are the visible outputs, in the Option category at
        /// OrderedDisplayName positions 0 and 1.
        /// </summary>
        [OrderedDisplayName(Activity_ResourceText.UserPermissionGetExplicitPermissions_OP_Permission_Label, 0), ResourceCategory(Activity_ResourceText.Category_Option)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, true, null, Activity_ResourceText.Category_Option)]
        public OutArgument<IEnumerable<object>> Permission { get; set; }

        [OrderedDisplayName(Activity_ResourceText.UserPermissionGetExplicitPermissions_OP_PermissionRecordCount_Label, 1), ResourceCategory(Activity_ResourceText.Category_Option)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, true, null, Activity_ResourceText.Category_Option)]
        public OutArgument<int> PermissionRecordCount { get; set; }

        /// <summary>
        /// Hidden from IntelliSense by EditorBrowsableState.Never, but still added to the list in
        /// Execute under this name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> OutPut_64 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> ResultString { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        /// <summary>
        /// Three checks after the base registration: the two connection fields and EmailAddress.
        /// AccessRole, Mailboxtocheck and the selector are left out.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionGetExplicitPermissions_IP_EmailAddress_Label, EmailAddress_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            // A fresh list on each execution. The order of the Add calls below is the order
            // Execute64bit receives.
            List<ScriptArgument> scriptParameters = new List<ScriptArgument>();
            // Emptied before the first AddLinkedOjbect call, so a repeated run of this instance
            // starts clean.
            m_dicRunParameters.Clear();

            // An input entry holds its name, its item property, the type, the value from the
            // context and the direction text "In".
            scriptParameters.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The password value goes through EncryptUtil.Decrypt, and the entry takes one more
            // trailing false than the others.
            scriptParameters.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            // The overload without an item property is used here, and no AddLinkedOjbect call
            // follows, because the selector has no linked item.
            scriptParameters.Add(new ScriptArgument("ACCESSTOASPECIFICMAILBOXORALL", typeof(string), ACCESSTOASPECIFICMAILBOXORALL.Get(context), ACCESSTOASPECIFICMAILBOXORALL.Direction.ToString(), true));
            // Added even when AccessRole is blank, since no validation stops an empty value.
            scriptParameters.Add(new ScriptArgument("AccessRole", AccessRole_ItemProp, typeof(string), AccessRole.Get(context), AccessRole.Direction.ToString(), true));
            AddLinkedOjbect("AccessRole", AccessRole_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), EmailAddress.Get(context), EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("Mailboxtocheck", Mailboxtocheck_ItemProp, typeof(string), Mailboxtocheck.Get(context), Mailboxtocheck.Direction.ToString(), true));
            AddLinkedOjbect("Mailboxtocheck", Mailboxtocheck_Item.Get(context));

            // Outputs pass the context and the OutArgument itself instead of a value, closing with
            // false rather than true.
            scriptParameters.Add(new ScriptArgument("Permission", typeof(IEnumerable<object>), context, Permission, false));
            scriptParameters.Add(new ScriptArgument("PermissionRecordCount", typeof(int), context, PermissionRecordCount, false));
            scriptParameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            scriptParameters.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            scriptParameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Result, which this class inherits from ScriptActivity, is appended after the named
            // outputs.
            scriptParameters.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Runs the assembled list with RunspaceType.rtNone and OutputType.Xml, once every
            // input and output has been added.
            Execute64bit(scriptParameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
