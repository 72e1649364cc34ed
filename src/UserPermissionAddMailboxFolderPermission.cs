/*
 * Converts six workflow inputs into ScriptArgument objects and runs them through the inherited
 * Execute64bit method with RunspaceType.rtNone. Two of the inputs are connection fields and three
 * are item-backed strings. AccessRightsName defaults to "PublishingEditor" in the constructor.
 * CacheMetadata checks the display strings of every input except AccessRightsName, which instead
 * carries [RequiredArgument] and starts out bound. Execute first empties m_dicRunParameters, then
 * pairs each item-backed input with an AddLinkedOjbect call, and finally adds the hidden outputs
 * and the inherited Result by reference.
 */
using CloudSAAS.Shared.ParameterDesignerModel;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class UserPermissionAddMailboxFolderPermission : ScriptActivity
    {

        public UserPermissionAddMailboxFolderPermission()
        {
            DisplayName = Activity_ResourceText.UserPermissionAddMailboxFolderPermission_DisplayName;
            // The string converts implicitly into an InArgument<string>, so AccessRightsName is
            // bound as soon as the activity is created. Unless a designer overrides it, Execute
            // sends "PublishingEditor".
            this.AccessRightsName = "PublishingEditor";
        }

        /// <summary>
        /// A connection field. RequiredArgumentRoot applies to it, and CacheMetadata checks
        /// SOffice365AdminUsername_DisplayArg.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserPermissionAddMailboxFolderPermission IP SOffice365 Admin Username")]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        /// <summary>
        /// The linked item and its property name are used separately. The item is given to
        /// AddLinkedOjbect, and the property name is embedded in the ScriptArgument with the same
        /// key.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Held as InArgument&lt;Password&gt;. Its value passes through EncryptUtil.Decrypt in
        /// Execute before the ScriptArgument is built.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserPermissionAddMailboxFolderPermission IP SOffice365 Admin Password")]
        [ParameterProperties(ParameterTemplateType.CommonPasswordTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        /// <summary>
        /// EmailOfMailbox, FolderPath and EmailOfUserWhoNeedsAccess lack RequiredArgumentRoot.
        /// CacheMetadata nevertheless checks each _DisplayArg, so all three must be filled for
        /// validation to pass.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_EmailOfMailbox_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> EmailOfMailbox { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_EmailOfMailbox_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string EmailOfMailbox_DisplayArg { get; set; }
        public InArgument<object> EmailOfMailbox_Item { get; set; }
        public string EmailOfMailbox_ItemProp { get; set; }

        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_FolderPath_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> FolderPath { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_FolderPath_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string FolderPath_DisplayArg { get; set; }
        public InArgument<object> FolderPath_Item { get; set; }
        public string FolderPath_ItemProp { get; set; }

        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_EmailOfUserWhoNeedsAccess_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> EmailOfUserWhoNeedsAccess { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_EmailOfUserWhoNeedsAccess_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string EmailOfUserWhoNeedsAccess_DisplayArg { get; set; }
        public InArgument<object> EmailOfUserWhoNeedsAccess_Item { get; set; }
        public string EmailOfUserWhoNeedsAccess_ItemProp { get; set; }

        /// <summary>
        /// Marked [RequiredArgument], so an unbound value fails validation. It has no display, item
        /// or item-property companions, so CacheMetadata and AddLinkedOjbect never see it.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_AccessRightsName_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [RequiredArgument]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        public InArgument<string> AccessRightsName { get; set; }

        /// <summary>
        /// Hidden from IntelliSense by EditorBrowsableState.Never. Still, each of these three is
        /// added to the argument list under its own name, so removing one alters what Execute64bit
        /// receives.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> OutPut_64 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> ResultString { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        /// <summary>
        /// After base registration, adds five ValidateRequiredString calls, one per item-backed
        /// input, each keyed by its resource label.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_FolderPath_Label, FolderPath_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddMailboxFolderPermission_IP_EmailOfUserWhoNeedsAccess_Label, EmailOfUserWhoNeedsAccess_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            // Built fresh on each execution. Its order is the exact order of the Add calls below.
            List<ScriptArgument> scriptParameters = new List<ScriptArgument>();
            // Emptied before any AddLinkedOjbect call in this run, so a second execution of the
            // same instance starts empty.
            m_dicRunParameters.Clear();

            // An input entry holds its name, its item property, the declared type, the context
            // value and the direction text "In".
            scriptParameters.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The extra trailing false appears only on the password entry, whose value is also
            // passed through EncryptUtil.Decrypt.
            scriptParameters.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(string), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfMailbox", EmailOfMailbox_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("FolderPath", FolderPath_ItemProp, typeof(string), FolderPath.Get(context), FolderPath.Direction.ToString(), true));
            AddLinkedOjbect("FolderPath", FolderPath_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_ItemProp, typeof(string), EmailOfUserWhoNeedsAccess.Get(context), EmailOfUserWhoNeedsAccess.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_Item.Get(context));
            // This overload has no item-property slot, matching the missing
            // AccessRightsName_ItemProp, and no linked object is added after it.
            scriptParameters.Add(new ScriptArgument("AccessRightsName", typeof(string), AccessRightsName.Get(context), AccessRightsName.Direction.ToString(), true));
            // Outputs are handed over as the OutArgument plus the context, not as values, and end
            // with false instead of true.
            scriptParameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            scriptParameters.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            scriptParameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Result is declared outside this class, in ScriptActivity, and is appended last.
            scriptParameters.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Runs the finished list. Inputs are added before outputs, and Result is the final
            // entry.
            Execute64bit(scriptParameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
