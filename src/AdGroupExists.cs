/*
 * Defines a script activity that takes a common name, a domain and an optional organizational
 * unit. CacheMetadata checks the designer text for the two required inputs and hands the Domain
 * argument to ActiveDirectoryUtil.ValidateDomainNameArgument. Execute reads each input from the
 * context, registers each one's linked item, and adds them in a fixed order to a ScriptArgument
 * list. The inherited AssemblyName and Result and the Conditional output follow, and the list goes
 * to ExecuteDebug.
 */
namespace PolicyExecutor
{
    using GVCommon;
    using System.Activities;
    using System.Collections.Generic;
    using System.ComponentModel;

    public sealed class AdGroupExists : ScriptActivity
    {
        public AdGroupExists()
        {
            DisplayName = Activity_ResourceText.AdGroupExists_DisplayName;
        }

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "AdGroupExists_IP_CommonName_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "AdGroupExists_IP_CommonName_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> CommonName { get; set; }

        /// <summary>
        /// Designer text for CommonName; CacheMetadata validates this string, not the CommonName
        /// argument itself.
        /// </summary>
        public string CommonName_DisplayArg { get; set; }

        /// <summary>
        /// Its runtime value is registered under the key "CommonName" through AddLinkedOjbect in
        /// Execute.
        /// </summary>
        public InArgument<object> CommonName_Item { get; set; }

        /// <summary>
        /// Passed as the second ScriptArgument parameter for CommonName in Execute.
        /// </summary>
        public string CommonName_ItemProp { get; set; }

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "AdGroupExists_IP_Domain_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "AdGroupExists_IP_Domain_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> Domain { get; set; }

        /// <summary>
        /// Designer text for Domain, validated in CacheMetadata before the common name's text.
        /// </summary>
        public string Domain_DisplayArg { get; set; }

        public InArgument<object> Domain_Item { get; set; }

        public string Domain_ItemProp { get; set; }

        /// <summary>
        /// Unlike the other two inputs, OrgUnit has no RequiredArgument and no display-text check.
        /// </summary>
        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "AdGroupExists_IP_OrgUnit_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "AdGroupExists_IP_OrgUnit_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> OrgUnit { get; set; }

        public string OrgUnit_DisplayArg { get; set; }

        public InArgument<object> OrgUnit_Item { get; set; }

        public string OrgUnit_ItemProp { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "ScriptActivity_OP_Conditional_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "ScriptActivity_OP_Conditional_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "ScriptActivity_Output")]
        public OutArgument<string> Conditional { get; set; }

        /// <summary>
        /// Calls the base first, then runs both Domain checks before the CommonName check; OrgUnit
        /// is left unvalidated because it is optional.
        /// </summary>
        protected override void CacheMetadata(System.Activities.NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.AdGroupExists_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, this.Domain, this.DisplayName);
            ValidateRequiredString(metadata, Activity_ResourceText.AdGroupExists_IP_CommonName_Label, CommonName_DisplayArg);
        }

        protected override void Execute(System.Activities.NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            // Cleared before any linked object is added, so each run starts without run parameters
            // left from an earlier Execute on this instance.
            m_dicRunParameters.Clear();
            // Each input is added and then immediately followed by the registration of its linked
            // item under the same key.
            args.Add(new ScriptArgument("CommonName", CommonName_ItemProp, typeof(string), CommonName.Get(context), CommonName.Direction.ToString(), true));
            AddLinkedOjbect("CommonName", CommonName_Item.Get(context));
            // Only the domain value passes through ActiveDirectoryUtil.CleanDNSpaces; the common
            // name and organizational unit go in as read.
            args.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            // OrgUnit is the only input built with false as the last argument, matching it being
            // the one input without RequiredArgument.
            args.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), false));
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));
            // AssemblyName and Result are inherited from ScriptActivity, not declared in this
            // class.
            args.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // The outputs are built from the context and their OutArgument rather than from a
            // value read here.
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("Conditional", typeof(string), context, Conditional, false));
            ExecuteDebug(args);
        }
    }
}
