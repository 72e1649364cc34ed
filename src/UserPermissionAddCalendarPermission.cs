/*
 * Gathers two connection fields, three string inputs and an access-rights name into a list of
 * ScriptArgument objects, then passes that list to the inherited Execute64bit method with
 * OutputType.Xml. The constructor seeds AccessRightsName with "AvailabilityOnly", so the argument
 * is bound before a designer ever touches it. CacheMetadata checks the display strings of the five
 * item-backed inputs. AccessRightsName has no display string and relies on RequiredArgument
 * instead. The activity has no visible outputs: only three hidden ones plus the inherited Result
 * are passed to the runner.
 */
using CloudSAAS.Shared.ParameterDesignerModel;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class UserPermissionAddCalendarPermission : ScriptActivity
    {

        public UserPermissionAddCalendarPermission()
        {
            DisplayName = Activity_ResourceText.UserPermissionAddCalendarPermission_DisplayName;
            // Assigning a string literal uses the implicit conversion from string to
            // InArgument<string>, so the argument starts bound. The RequiredArgument check on
            // AccessRightsName therefore passes even if the designer never sets it.
            this.AccessRightsName = "AvailabilityOnly";
        }

        /// <summary>
        /// The first of the five inputs whose display string CacheMetadata checks. It also carries
        /// RequiredArgumentRoot.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserPermissionAddCalendarPermission IP SOffice365 Admin Username")]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        /// <summary>
        /// Execute sends _Item to AddLinkedOjbect and _ItemProp into the ScriptArgument, both under
        /// the literal SOffice365AdminUsername. Keep the two literals identical when renaming.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Password-typed, with the password text box template. Execute decrypts its value through
        /// EncryptUtil.Decrypt before the value enters the list.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserPermissionAddCalendarPermission IP SOffice365 Admin Password")]
        [ParameterProperties(ParameterTemplateType.CommonPasswordTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        /// <summary>
        /// This input and the two below it use the same four-member pattern as the connection
        /// fields. None has RequiredArgumentRoot, yet CacheMetadata still checks each one's display
        /// string.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_EmailOfMailbox_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> EmailOfMailbox { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_EmailOfMailbox_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string EmailOfMailbox_DisplayArg { get; set; }
        public InArgument<object> EmailOfMailbox_Item { get; set; }
        public string EmailOfMailbox_ItemProp { get; set; }

        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_FolderPath_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> FolderPath { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_FolderPath_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string FolderPath_DisplayArg { get; set; }
        public InArgument<object> FolderPath_Item { get; set; }
        public string FolderPath_ItemProp { get; set; }

        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_EmailOfUserWhoNeedsAccess_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> EmailOfUserWhoNeedsAccess { get; set; }
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_EmailOfUserWhoNeedsAccess_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string EmailOfUserWhoNeedsAccess_DisplayArg { get; set; }
        public InArgument<object> EmailOfUserWhoNeedsAccess_Item { get; set; }
        public string EmailOfUserWhoNeedsAccess_ItemProp { get; set; }

        /// <summary>
        /// AccessRightsName has no _DisplayArg, _Item or _ItemProp. [RequiredArgument] makes
        /// workflow validation reject the activity if the argument is unbound, which the
        /// constructor default prevents.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserPermissionAddCalendarPermission_IP_AccessRightsName_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [RequiredArgument]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        public InArgument<string> AccessRightsName { get; set; }

        /// <summary>
        /// These three hidden outputs are the only named outputs here. They stay out of
        /// IntelliSense but are still bound to the context in Execute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> OutPut_64 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> ResultString { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        /// <summary>
        /// Five checks, one for each item-backed input, each against that input's resource label.
        /// AccessRightsName is left out because it has no display string to check.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddCalendarPermission_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddCalendarPermission_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddCalendarPermission_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddCalendarPermission_IP_FolderPath_Label, FolderPath_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserPermissionAddCalendarPermission_IP_EmailOfUserWhoNeedsAccess_Label, EmailOfUserWhoNeedsAccess_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            // A new list is built on each run. Inputs are appended first and outputs last, and
            // Execute64bit gets them in that order.
            List<ScriptArgument> scriptParameters = new List<ScriptArgument>();
            // Cleared before the first AddLinkedOjbect call, so each run starts from an empty
            // collection.
            m_dicRunParameters.Clear();

            // The value is read from the context at this point. The direction text from
            // Direction.ToString() is "In" for every InArgument here.
            scriptParameters.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The only input whose value goes through EncryptUtil.Decrypt first, and the only one
            // with a trailing false after true.
            scriptParameters.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(string), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfMailbox", EmailOfMailbox_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("FolderPath", FolderPath_ItemProp, typeof(string), FolderPath.Get(context), FolderPath.Direction.ToString(), true));
            AddLinkedOjbect("FolderPath", FolderPath_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_ItemProp, typeof(string), EmailOfUserWhoNeedsAccess.Get(context), EmailOfUserWhoNeedsAccess.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_Item.Get(context));
            // Uses the overload without an item property, and no AddLinkedOjbect call follows
            // because AccessRightsName has no linked item. With the constructor default unchanged,
            // the value read here is "AvailabilityOnly".
            scriptParameters.Add(new ScriptArgument("AccessRightsName", typeof(string), AccessRightsName.Get(context), AccessRightsName.Direction.ToString(), true));
            // Outputs pass the context and the OutArgument itself rather than a value, with false
            // where inputs pass true.
            scriptParameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            scriptParameters.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            scriptParameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Result is inherited from ScriptActivity rather than declared here. It goes in after
            // the three hidden outputs.
            scriptParameters.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // The single hand-off point. Anything not already in scriptParameters is not sent.
            Execute64bit(scriptParameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
