/*
 * Defines a workflow activity that gathers a set of optional host settings and passes them, in a
 * fixed order, as named script arguments to the inherited ExecuteDebug. Most settings come as a
 * group of four members: the value argument, a _DisplayArg string that only validation reads, and
 * an _Item object argument and _ItemProp string that travel with the value at run time.
 * CacheMetadata rejects an activity in which none of the settings is given. Execute then clears
 * the inherited run-parameter dictionary, builds one ScriptArgument per setting plus a trailing
 * Result entry, and hands the list on.
 */
#region Using Directives

using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using GVCommon;
using log4net;


using System.Security.Cryptography;

using System.Security.Cryptography.X509Certificates;
using DataProvider.Core;
using log4net;
using System.Management.Automation;



using DataProvider.Core;
using log4net;


#endregion

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed ScriptActivity shown by the shared designer under the virtual server management SCVMM
    /// category. Every setting sits in the Advanced category and none carries RequiredArgument, so
    /// the only rule on what must be filled in is the combined check in CacheMetadata.
    /// </summary>
    [Designer(typeof(ActivityDesignerCommon))]
    [CategoryForActivity(GVCommon.ActivityCategory.VirtualServerManagement, GVCommon.ActivitySubCategory.SCVMM)]
    public sealed class ModifyHostInformation : ScriptActivity
    {
        /// <summary>
        /// String value of the setting. Execute reads it with Get and sends it under the name
        /// "FibreChannelWwnn" together with FibreChannelWwnn_ItemProp. The same four-member layout
        /// repeats for each string and number setting below.
        /// </summary>
        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_FibreChannelWwnn_Label)]
        public InArgument<string> FibreChannelWwnn { get; set; }

        /// <summary>
        /// Read only by CacheMetadata, where null or empty text counts as the setting not being
        /// given. Execute never sends it.
        /// </summary>
        public string FibreChannelWwnn_DisplayArg { get; set; }

        /// <summary>
        /// Execute reads this object and passes it to AddLinkedOjbect under the same name string as
        /// the value.
        /// </summary>
        public InArgument<object> FibreChannelWwnn_Item { get; set; }

        /// <summary>
        /// Passed as the second ScriptArgument parameter, next to the value it belongs to.
        /// </summary>
        public string FibreChannelWwnn_ItemProp { get; set; }

        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_FibreChannelWwpnMaximum_Label)]
        public InArgument<string> FibreChannelWwpnMaximum { get; set; }

        public string FibreChannelWwpnMaximum_DisplayArg { get; set; }

        public InArgument<object> FibreChannelWwpnMaximum_Item { get; set; }

        public string FibreChannelWwpnMaximum_ItemProp { get; set; }

        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_FibreChannelWwpnMinimum_Label)]
        public InArgument<string> FibreChannelWwpnMinimum { get; set; }

        public string FibreChannelWwpnMinimum_DisplayArg { get; set; }

        public InArgument<object> FibreChannelWwpnMinimum_Item { get; set; }

        public string FibreChannelWwpnMinimum_ItemProp { get; set; }

        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_MacAddressMaximum_Label)]
        public InArgument<string> MacAddressMaximum { get; set; }

        public string MacAddressMaximum_DisplayArg { get; set; }

        public InArgument<object> MacAddressMaximum_Item { get; set; }

        public string MacAddressMaximum_ItemProp { get; set; }

        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_MacAddressMinimum_Label)]
        public InArgument<string> MacAddressMinimum { get; set; }

        public string MacAddressMinimum_DisplayArg { get; set; }

        public InArgument<object> MacAddressMinimum_Item { get; set; }

        public string MacAddressMinimum_ItemProp { get; set; }

        /// <summary>
        /// Nullable number. ValidateNotRequiredNumber checks it together with its _DisplayArg, in
        /// addition to the all-empty check, and Execute sends it typed as double?.
        /// </summary>
        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_MaximumStorageMigrations_Label)]
        public InArgument<double?> MaximumStorageMigrations { get; set; }

        public string MaximumStorageMigrations_DisplayArg { get; set; }

        public InArgument<object> MaximumStorageMigrations_Item { get; set; }

        public string MaximumStorageMigrations_ItemProp { get; set; }

        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_MaximumVirtualMachineMigrations_Label)]
        public InArgument<double?> MaximumVirtualMachineMigrations { get; set; }

        public string MaximumVirtualMachineMigrations_DisplayArg { get; set; }

        public InArgument<object> MaximumVirtualMachineMigrations_Item { get; set; }

        public string MaximumVirtualMachineMigrations_ItemProp { get; set; }

        /// <summary>
        /// Has no _DisplayArg, _Item or _ItemProp companions. CacheMetadata can therefore only test
        /// whether the argument object itself is null, and Execute uses the ScriptArgument overload
        /// without an item property and makes no AddLinkedOjbect call for it.
        /// </summary>
        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_Numaspanningenabled_Label)]
        public InArgument<bool?> Numaspanningenabled { get; set; }

        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_ResourceMeteringSaveInternal_Label)]
        public InArgument<string> ResourceMeteringSaveInternal { get; set; }

        public string ResourceMeteringSaveInternal_DisplayArg { get; set; }

        public InArgument<object> ResourceMeteringSaveInternal_Item { get; set; }

        public string ResourceMeteringSaveInternal_ItemProp { get; set; }

        /// <summary>
        /// Same shape as Numaspanningenabled: CacheMetadata tests only the argument object for
        /// null, and Execute sends it without an item property or linked object.
        /// </summary>
        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_UseAnyNetworkForMigration_Label)]
        public InArgument<bool?> UseAnyNetworkForMigration { get; set; }

        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_VirtualHardDiskPathDefault_Label)]
        public InArgument<string> VirtualHardDiskPathDefault { get; set; }

        public string VirtualHardDiskPathDefault_DisplayArg { get; set; }

        public InArgument<object> VirtualHardDiskPathDefault_Item { get; set; }

        public string VirtualHardDiskPathDefault_ItemProp { get; set; }

        /// <summary>
        /// DefaultValue only describes a default to designers and serializers and does not assign
        /// the property, so it stays null until set. CacheMetadata counts it as given only when
        /// both the argument and its Expression are non-null.
        /// </summary>
        [DefaultValue("CredSSP")]
        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_VirtualMachineMigrationAuthenticationType_Label)]
        public InArgument<string> VirtualMachineMigrationAuthenticationType { get; set; }

        [Category(Activity_ResourceText.ModifyHostInformation_Category_Advanced_Label)]
        [Description(Activity_ResourceText.ModifyHostInformation_IP_VirtualMachinePathDefault_Label)]
        public InArgument<string> VirtualMachinePathDefault { get; set; }

        public string VirtualMachinePathDefault_DisplayArg { get; set; }

        public InArgument<object> VirtualMachinePathDefault_Item { get; set; }

        public string VirtualMachinePathDefault_ItemProp { get; set; }

        /// <summary>
        /// Sets only the display name. No argument receives a starting value here, so every
        /// InArgument property begins as null.
        /// </summary>
        public ModifyHostInformation()
        {
            DisplayName = Activity_ResourceText.ModifyHostInformation_DisplayName;
        }

        /// <summary>
        /// Runs before execution and can only inspect how the arguments are configured, not their
        /// run-time values. That is why the checks look at the _DisplayArg texts and at argument
        /// objects rather than at results of Get.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The optional numeric checks run first, and they run whether or not any other setting
            // is given. Each receives the label, the designer text and the argument.
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.ModifyHostInformation_IP_MaximumVirtualMachineMigrations_Label, MaximumVirtualMachineMigrations_DisplayArg, MaximumVirtualMachineMigrations);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.ModifyHostInformation_IP_MaximumStorageMigrations_Label, MaximumStorageMigrations_DisplayArg, MaximumStorageMigrations);
                      
            // The single error below needs three things at once: all ten _DisplayArg strings null
            // or empty, no usable authentication-type expression, and both nullable bools left
            // unset. Any one given setting suppresses it. For example, binding only
            // Numaspanningenabled makes the innermost test false, so no error is added.
            if (String.IsNullOrEmpty(FibreChannelWwnn_DisplayArg) && String.IsNullOrEmpty(FibreChannelWwpnMaximum_DisplayArg)
                && String.IsNullOrEmpty(FibreChannelWwpnMinimum_DisplayArg) && String.IsNullOrEmpty(MacAddressMaximum_DisplayArg)
                && String.IsNullOrEmpty(MacAddressMinimum_DisplayArg) && String.IsNullOrEmpty(MaximumStorageMigrations_DisplayArg)
                && String.IsNullOrEmpty(MaximumVirtualMachineMigrations_DisplayArg) && String.IsNullOrEmpty(ResourceMeteringSaveInternal_DisplayArg)
                && String.IsNullOrEmpty(VirtualHardDiskPathDefault_DisplayArg) && String.IsNullOrEmpty(VirtualMachinePathDefault_DisplayArg))
            {
                // The authentication type has no _DisplayArg, so it is judged missing from the
                // argument or its Expression being null.
                if (VirtualMachineMigrationAuthenticationType == null || VirtualMachineMigrationAuthenticationType.Expression == null || VirtualMachineMigrationAuthenticationType.Expression.ToString() == null)
                {
                    // These tests are on the InArgument objects, not their values. An argument
                    // bound to an expression that yields false or null still counts as given.
                    if (UseAnyNetworkForMigration == null && Numaspanningenabled == null)
                    {
                        // One error covers the whole group, rather than one error per field.
                        metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_Cache_ModifyHostInformation));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the argument list in the same order the properties are declared, then appends
        /// Result and runs the list through ExecuteDebug.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {

            // Local list rebuilt on every execution, so no entries carry over from an earlier run.
            List<ScriptArgument> scriptArgumentList = new List<ScriptArgument>();

            // Empties the inherited run-parameter dictionary before this run's linked objects are
            // added, so nothing from an earlier execution of the same instance remains in it.
            m_dicRunParameters.Clear();

            // Each entry holds the name string, the item property, the declared type, the value
            // read from context now, the argument direction as text ("In" for an InArgument), and
            // a flag. The flag is true for every setting and false only for Result.
            scriptArgumentList.Add(new ScriptArgument("FibreChannelWwnn", FibreChannelWwnn_ItemProp, typeof(string), FibreChannelWwnn.Get(context), FibreChannelWwnn.Direction.ToString(), true));

            // Uses the same name string as the ScriptArgument above. Renaming one without the
            // other leaves the value and its linked object under different names.
            AddLinkedOjbect("FibreChannelWwnn", FibreChannelWwnn_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("FibreChannelWwpnMaximum", FibreChannelWwpnMaximum_ItemProp, typeof(string), FibreChannelWwpnMaximum.Get(context), FibreChannelWwpnMaximum.Direction.ToString(), true));

            AddLinkedOjbect("FibreChannelWwpnMaximum", FibreChannelWwpnMaximum_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("FibreChannelWwpnMinimum", FibreChannelWwpnMinimum_ItemProp, typeof(string), FibreChannelWwpnMinimum.Get(context), FibreChannelWwpnMinimum.Direction.ToString(), true));

            AddLinkedOjbect("FibreChannelWwpnMinimum", FibreChannelWwpnMinimum_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("MacAddressMaximum", MacAddressMaximum_ItemProp, typeof(string), MacAddressMaximum.Get(context), MacAddressMaximum.Direction.ToString(), true));

            AddLinkedOjbect("MacAddressMaximum", MacAddressMaximum_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("MacAddressMinimum", MacAddressMinimum_ItemProp, typeof(string), MacAddressMinimum.Get(context), MacAddressMinimum.Direction.ToString(), true));

            AddLinkedOjbect("MacAddressMinimum", MacAddressMinimum_Item.Get(context));

            // Typed double?, so an unset number is passed on as null instead of as zero.
            scriptArgumentList.Add(new ScriptArgument("MaximumStorageMigrations", MaximumStorageMigrations_ItemProp, typeof(double?), MaximumStorageMigrations.Get(context), MaximumStorageMigrations.Direction.ToString(), true));

            AddLinkedOjbect("MaximumStorageMigrations", MaximumStorageMigrations_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("MaximumVirtualMachineMigrations", MaximumVirtualMachineMigrations_ItemProp, typeof(double?), MaximumVirtualMachineMigrations.Get(context), MaximumVirtualMachineMigrations.Direction.ToString(), true));

            AddLinkedOjbect("MaximumVirtualMachineMigrations", MaximumVirtualMachineMigrations_Item.Get(context));

            // Uses the five-parameter overload with no item property, and no AddLinkedOjbect call
            // follows, because this setting has no _Item companion.
            scriptArgumentList.Add(new ScriptArgument("Numaspanningenabled", typeof(bool?), Numaspanningenabled.Get(context), Numaspanningenabled.Direction.ToString(), true));

            scriptArgumentList.Add(new ScriptArgument("ResourceMeteringSaveInternal", ResourceMeteringSaveInternal_ItemProp, typeof(string), ResourceMeteringSaveInternal.Get(context), ResourceMeteringSaveInternal.Direction.ToString(), true));

            AddLinkedOjbect("ResourceMeteringSaveInternal", ResourceMeteringSaveInternal_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("UseAnyNetworkForMigration", typeof(bool?), UseAnyNetworkForMigration.Get(context), UseAnyNetworkForMigration.Direction.ToString(), true));

            scriptArgumentList.Add(new ScriptArgument("VirtualHardDiskPathDefault", VirtualHardDiskPathDefault_ItemProp, typeof(string), VirtualHardDiskPathDefault.Get(context), VirtualHardDiskPathDefault.Direction.ToString(), true));

            AddLinkedOjbect("VirtualHardDiskPathDefault", VirtualHardDiskPathDefault_Item.Get(context));

            // Like the two nullable bools, uses the overload without an item property and has no
            // linked object.
            scriptArgumentList.Add(new ScriptArgument("VirtualMachineMigrationAuthenticationType", typeof(string), VirtualMachineMigrationAuthenticationType.Get(context), VirtualMachineMigrationAuthenticationType.Direction.ToString(), true));

            scriptArgumentList.Add(new ScriptArgument("VirtualMachinePathDefault", VirtualMachinePathDefault_ItemProp, typeof(string), VirtualMachinePathDefault.Get(context), VirtualMachinePathDefault.Direction.ToString(), true));

            AddLinkedOjbect("VirtualMachinePathDefault", VirtualMachinePathDefault_Item.Get(context));

            // Always the last entry. It is built from the context and the inherited Result
            // property instead of from a value read here, and it is the only entry whose flag is
            // false.
            scriptArgumentList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // The list is handed over in exactly the order built above.
            ExecuteDebug(scriptArgumentList);
        }
    }
}
