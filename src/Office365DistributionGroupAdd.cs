/*
 * Workflow activity that collects the settings for a new distribution group and passes them to the
 * inherited script runner. The settings are admin credentials, name, primary SMTP address, alias,
 * manager address, moderation switch, moderator and naming-policy switch. The constructor gives
 * the two bool inputs their defaults. CacheMetadata marks six of the string inputs as required by
 * checking their _DisplayArg text. Execute, at run time, clears the per-instance run dictionary,
 * turns each input into a ScriptArgument and links its _Item object. It appends four output
 * bindings, then calls Execute64bit once with the full list.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Collections.Generic;

using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupAdd : ScriptActivity
    {
        #region InArguments

        /// <summary>
        /// Every string input here uses the same four-member shape: value, _DisplayArg for the
        /// design-time check, _Item for AddLinkedOjbect, and _ItemProp passed into the
        /// ScriptArgument.
        /// </summary>
        [Description("")]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Holds the password in encrypted form; Execute decrypts it just before adding it to the
        /// parameter list.
        /// </summary>
        [Description("")]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        [Description("")]
        public InArgument<string> Name { get; set; }
        public string Name_DisplayArg { get; set; }
        public InArgument<Object> Name_Item { get; set; }
        public string Name_ItemProp { get; set; }

        [Description("")]
        public InArgument<string> PrimarySMTPAddress { get; set; }
        public string PrimarySMTPAddress_DisplayArg { get; set; }
        public InArgument<Object> PrimarySMTPAddress_Item { get; set; }
        public string PrimarySMTPAddress_ItemProp { get; set; }

        [Description("")]
        public InArgument<string> Alias { get; set; }
        public string Alias_DisplayArg { get; set; }
        public InArgument<Object> Alias_Item { get; set; }
        public string Alias_ItemProp { get; set; }

        [Description("")]
        public InArgument<string> ManagedByEmailAddress { get; set; }
        public string ManagedByEmailAddress_DisplayArg { get; set; }
        public InArgument<Object> ManagedByEmailAddress_Item { get; set; }
        public string ManagedByEmailAddress_ItemProp { get; set; }

        /// <summary>
        /// Bool inputs have no _DisplayArg, _Item or _ItemProp members, so they are never validated
        /// or linked and use the shorter ScriptArgument constructor.
        /// </summary>
        [Description("")]
        public InArgument<bool> ModerationEnabled { get; set; }

        /// <summary>
        /// Moderator has the full four-member shape but is not among the fields CacheMetadata
        /// checks, so it can be left unset.
        /// </summary>
        [Description("")]
        public InArgument<string> Moderator { get; set; }
        public string Moderator_DisplayArg { get; set; }
        public InArgument<Object> Moderator_Item { get; set; }
        public string Moderator_ItemProp { get; set; }

        [Description("")]
        public InArgument<bool> IgnoreNamingPolicy { get; set; }

        #endregion

        #region OutArguments

        /// <summary>
        /// The three declared outputs, plus the inherited Result, are only bound in Execute and
        /// never read in this class.
        /// </summary>
        [Description("")]
        public OutArgument<string> ResultString { get; set; }

        [Description("")]
        public OutArgument<string> OutPut_64 { get; set; }

        [Description("")]
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        #endregion


        #region Constructor
        public Office365DistributionGroupAdd()
        {
            this.DisplayName = Activity_ResourceText.Office365DistributionGroupAdd_DisplayName;
            // A bool assigned to an InArgument<bool> becomes a literal argument, so unless the
            // designer overrides them IgnoreNamingPolicy is true and ModerationEnabled is false.
            this.IgnoreNamingPolicy = true;
            this.ModerationEnabled = false;
        }
        #endregion

        #region CacheMetadata
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {

            // Input fields validation
            base.CacheMetadata(metadata);
            // Six string inputs are checked here; Moderator and the two bool inputs are not.
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupAdd_IP_SOffice365AdminUsername_Label, this.SOffice365AdminUsername_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupAdd_IP_SOffice365AdminPassword_Label, this.SOffice365AdminPassword_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupAdd_IP_Name_Label, this.Name_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupAdd_IP_PrimarySMTPAddress_Label, this.PrimarySMTPAddress_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupAdd_IP_Alias_Label, this.Alias_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupAdd_IP_ManagedByEmailAddress_Label, this.ManagedByEmailAddress_DisplayArg);
     
        }
        #endregion

        #region Execute
        protected override void Execute(NativeActivityContext context)
        {
            var parameters = new List<ScriptArgument>();
            // Cleared first because the dictionary belongs to the activity instance and would
            // otherwise still hold entries from a previous run.
            this.m_dicRunParameters.Clear();

            parameters.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // The Password value is cast to string and decrypted, so the script receives plain
            // text while the declared type remains Password.
            parameters.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            parameters.Add(new ScriptArgument("Name", this.Name_ItemProp, typeof(string), this.Name.Get(context), this.Name.Direction.ToString(), true));
            this.AddLinkedOjbect("Name", this.Name_Item.Get(context));
            parameters.Add(new ScriptArgument("PrimarySMTPAddress", this.PrimarySMTPAddress_ItemProp, typeof(string), this.PrimarySMTPAddress.Get(context), this.PrimarySMTPAddress.Direction.ToString(), true));
            this.AddLinkedOjbect("PrimarySMTPAddress", this.PrimarySMTPAddress_Item.Get(context));
            parameters.Add(new ScriptArgument("Alias", this.Alias_ItemProp, typeof(string), this.Alias.Get(context), this.Alias.Direction.ToString(), true));
            this.AddLinkedOjbect("Alias", this.Alias_Item.Get(context));
            parameters.Add(new ScriptArgument("ManagedByEmailAddress", this.ManagedByEmailAddress_ItemProp, typeof(string), this.ManagedByEmailAddress.Get(context), this.ManagedByEmailAddress.Direction.ToString(), true));
            this.AddLinkedOjbect("ManagedByEmailAddress", this.ManagedByEmailAddress_Item.Get(context));
            // ModerationEnabled is read straight from the context with no item property and no
            // linked object, and arrives as the constructor default unless rebound.
            parameters.Add(new ScriptArgument("ModerationEnabled", typeof(bool), this.ModerationEnabled.Get(context), this.ModerationEnabled.Direction.ToString(), true));
            parameters.Add(new ScriptArgument("Moderator", this.Moderator_ItemProp, typeof(string), this.Moderator.Get(context), this.Moderator.Direction.ToString(), true));
            this.AddLinkedOjbect("Moderator", this.Moderator_Item.Get(context));
            // Same pattern as ModerationEnabled; its default of true comes from the constructor.
            parameters.Add(new ScriptArgument("IgnoreNamingPolicy", typeof(bool), this.IgnoreNamingPolicy.Get(context), this.IgnoreNamingPolicy.Direction.ToString(), true));
            parameters.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            parameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            parameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));
            // Result comes from ScriptActivity rather than from this class and is bound as an
            // Int32 like the other outputs.
            parameters.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            // The whole list goes to Execute64bit in one call with RunspaceType.rtNone and
            // OutputType.Xml.
            Execute64bit(parameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
        #endregion

    }
}
