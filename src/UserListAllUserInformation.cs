/*
 * Reads this activity's workflow arguments at run time, packs them into a list of ScriptArgument
 * objects and hands that list to the inherited Execute64bit method. Each of the three inputs is a
 * group of four members: the bound InArgument, a _DisplayArg string, an _Item object and an
 * _ItemProp name. CacheMetadata checks only the username and password display strings. The outputs
 * are passed with the context instead of as values: two visible ones, three hidden ones and the
 * inherited Result.
 */
using CloudSAAS.Shared.ParameterDesignerModel;
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class UserListAllUserInformation : ScriptActivity
    {
        public UserListAllUserInformation()
        {
            DisplayName = Activity_ResourceText.UserListAllUserInformation_DisplayName;
        }

        [DispName(nameof(Activity_ResourceText.UserListAllUserInformation_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserListAllUserInformation IP SOffice365 Admin Username")]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// Carries the same label and category as the username argument. CacheMetadata passes this
        /// string, not SOffice365AdminUsername itself, to ValidateRequiredString.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserListAllUserInformation_IP_SOffice365AdminUsername_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        /// <summary>
        /// Execute splits this pair. The _Item value goes to AddLinkedOjbect under the key
        /// SOffice365AdminUsername, while _ItemProp is stored inside the ScriptArgument of that
        /// same name.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Declared as InArgument&lt;Password&gt; and shown with the password text box template.
        /// Execute runs its value through EncryptUtil.Decrypt before the value is placed in the
        /// list.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserListAllUserInformation_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        [RequiredArgumentRoot("UserListAllUserInformation IP SOffice365 Admin Password")]
        [ParameterProperties(ParameterTemplateType.CommonPasswordTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        [DispName(nameof(Activity_ResourceText.UserListAllUserInformation_IP_SOffice365AdminPassword_Label)), ResourceCategory(Activity_ResourceText.Category_ConnectionProperties)]
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        /// <summary>
        /// DomainName has no RequiredArgumentRoot, and CacheMetadata does not look at
        /// DomainName_DisplayArg, so leaving it blank does not fail validation.
        /// </summary>
        [DispName(nameof(Activity_ResourceText.UserListAllUserInformation_IP_DomainName_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, false, null, null)]
        [DefaultValue(null), TypeConverter(typeof(CommonItemPropertyTypeConverter))]
        public InArgument<string> DomainName { get; set; }
        [DispName(nameof(Activity_ResourceText.UserListAllUserInformation_IP_DomainName_Label)), ResourceCategory(Activity_ResourceText.Category_Input)]
        public string DomainName_DisplayArg { get; set; }
        public InArgument<object> DomainName_Item { get; set; }
        public string DomainName_ItemProp { get; set; }

        /// <summary>
        /// UserInformation and UserCount are the only outputs shown in the Option category.
        /// OrderedDisplayName gives them positions 0 and 1.
        /// </summary>
        [OrderedDisplayName(Activity_ResourceText.UserListAllUserInformation_OP_UserInformation_Label, 0), ResourceCategory(Activity_ResourceText.Category_Option)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, true, null, Activity_ResourceText.Category_Option)]
        public OutArgument<IEnumerable<object>> UserInformation { get; set; }

        [OrderedDisplayName(Activity_ResourceText.UserListAllUserInformation_OP_UserCount_Label, 1), ResourceCategory(Activity_ResourceText.Category_Option)]
        [ParameterProperties(ParameterTemplateType.CommonTextBox, true, null, Activity_ResourceText.Category_Option)]
        public OutArgument<int> UserCount { get; set; }

        /// <summary>
        /// EditorBrowsableState.Never hides this from IntelliSense, but Execute still adds it under
        /// the name OutPut_64, so deleting it changes the argument list.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> OutPut_64 { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<string> ResultString { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        /// <summary>
        /// Lets the base class register its metadata first, then adds one check for each connection
        /// field, pairing the field's resource label with its _DisplayArg string.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserListAllUserInformation_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserListAllUserInformation_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParameters = new List<ScriptArgument>();
            // Emptied at the start of every run, before any AddLinkedOjbect call, so nothing left
            // from an earlier execution of this activity instance is still in it.
            m_dicRunParameters.Clear();

            // An input passes its name, its item property, the declared type, the value read from
            // the context and its direction text, which for an InArgument is "In".
            scriptParameters.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The password is the only input whose value is transformed before use. It is also the
            // only input with an extra trailing false after the usual true.
            scriptParameters.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            scriptParameters.Add(new ScriptArgument("DomainName", DomainName_ItemProp, typeof(string), DomainName.Get(context), DomainName.Direction.ToString(), true));
            AddLinkedOjbect("DomainName", DomainName_Item.Get(context));

            // Outputs use the other constructor: the type, the context and the OutArgument itself,
            // with false in the last slot where inputs pass true.
            scriptParameters.Add(new ScriptArgument("UserInformation", typeof(IEnumerable<object>), context, UserInformation, false));
            scriptParameters.Add(new ScriptArgument("UserCount", typeof(int), context, UserCount, false));
            scriptParameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            scriptParameters.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            scriptParameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Result is not declared in this class, so it comes from ScriptActivity. It is
            // appended after every named output.
            scriptParameters.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // Every argument must already be in scriptParameters at this point, because this
            // single call receives the whole list.
            Execute64bit(scriptParameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
