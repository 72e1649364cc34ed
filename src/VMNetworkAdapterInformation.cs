/*
 * Declares a workflow activity that takes a virtual machine name and a network adapter name and
 * returns that adapter's properties as separate typed outputs. CacheMetadata, placed in the
 * Execute region, requires display values for both inputs. Execute clears the inherited run
 * parameters and registers the two inputs with their linked objects. It then adds one
 * ScriptArgument per output plus the inherited Result, and runs the list with ExecuteDebug.
 */
using System.Activities;
//Using directives placed here will apply to all classes within the file 
using GVCommon;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class VMNetworkAdapterInformation : ScriptActivity
    {
        #region *   Constructor  +++++++++++++++++++++++++++++++++
        //Populate basic information displayed on MMC GUI
        public VMNetworkAdapterInformation()
        {
            this.DisplayName = Activity_ResourceText.VMNetworkAdapterInformation_DisplayName;

        }
        #endregion

        #region *   Input properties  +++++++++++++++++++++++++++++++++
        /// <summary>
        /// Virtual machine name input. NicName below follows the same four-member pattern of value,
        /// display string, linked item and item property.
        /// </summary>
        public InArgument<string> VMName{ get; set;}

        public string VMName_DisplayArg{ get; set;}    //It is for GUI display only.
        /// <summary>
        /// Read by Execute and registered through AddLinkedOjbect under VMName.
        /// </summary>
        public InArgument<object> VMName_Item{ get; set;}    //It is for GUI display only.
        public string VMName_ItemProp{ get; set;}       //It is for GUI display only.
        public InArgument<string> NicName{ get; set;}

        public string NicName_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> NicName_Item{ get; set;}    //It is for GUI display only.
        public string NicName_ItemProp{ get; set;}       //It is for GUI display only.
        #endregion

        #region *   Output properties   +++++++++++++++++++++++++++++++++
        /// <summary>
        /// All twenty outputs are scalars, and each one is bound once in Execute under a name
        /// string equal to its property name.
        /// </summary>
        public OutArgument<string> Name{ get; set;}
        public OutArgument<string> Id{ get; set;}
        public OutArgument<bool> IsLegacy{ get; set;}
        public OutArgument<bool> IsManagementOs{ get; set;}
        public OutArgument<string> SwitchName{ get; set;}
        public OutArgument<string> SwitchId{ get; set;}
        public OutArgument<bool> Connected{ get; set;}
        public OutArgument<string> PoolName{ get; set;}
        public OutArgument<string> MacAddress{ get; set;}
        public OutArgument<bool> DynamicMacAddressEnabled{ get; set;}
        public OutArgument<string> MacAddressSpoofing{ get; set;}
        public OutArgument<string> AllowTeaming{ get; set;}
        /// <summary>
        /// VirtualSubnetId, VMQWeight and IOVWeight are the int outputs, and their ScriptArgument
        /// entries pass typeof(int). Keep the two matched when changing either.
        /// </summary>
        public OutArgument<int> VirtualSubnetId{ get; set;}
        public OutArgument<int> VMQWeight{ get; set;}
        public OutArgument<string> VMQUsage{ get; set;}
        public OutArgument<int> IOVWeight{ get; set;}
        public OutArgument<string> IOVUsage{ get; set;}
        public OutArgument<string> BandwidthPercentage{ get; set;}
        public OutArgument<string> Status{ get; set;}
        /// <summary>
        /// IPAddresses is a single string, not a collection.
        /// </summary>
        public OutArgument<string> IPAddresses{ get; set;}
        #endregion

        #region *   Validate properties   +++++++++++++++++++++++++++++++++
        #endregion * Validate properties

        #region *   Execute   ++++++++++++++++++++++++++++++++++
        /// <summary>
        /// Both inputs are required by their display strings, and no output is validated.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.VMNetworkAdapterInformation_IP_VMName_Label, VMName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.VMNetworkAdapterInformation_IP_NicName_Label, NicName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List <ScriptArgument> lstAudits = new List<ScriptArgument>();
            // Clears the inherited run-parameter dictionary so linked objects from an earlier run
            // of this instance are not reused.
            m_dicRunParameters.Clear();

            #region *   Prepare input argments   ++++++++++++++++++++++++++++++++++
            // Inputs go in before outputs, in the same order used by every activity in this set.
            lstAudits.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string),  VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            lstAudits.Add(new ScriptArgument("NicName", NicName_ItemProp, typeof(string),  NicName.Get(context), NicName.Direction.ToString(), true));
            AddLinkedOjbect("NicName", NicName_Item.Get(context));
            #endregion * Prepare input argments

            #region *   Prepare output argments   ++++++++++++++++++++++++++++++++++
            // The type passed for each output matches its OutArgument's type argument, for example
            // bool for IsLegacy and string for Name.
            lstAudits.Add(new ScriptArgument("Name", typeof(string), context, Name, false));
            lstAudits.Add(new ScriptArgument("Id", typeof(string), context, Id, false));
            lstAudits.Add(new ScriptArgument("IsLegacy", typeof(bool), context, IsLegacy, false));
            lstAudits.Add(new ScriptArgument("IsManagementOs", typeof(bool), context, IsManagementOs, false));
            lstAudits.Add(new ScriptArgument("SwitchName", typeof(string), context, SwitchName, false));
            lstAudits.Add(new ScriptArgument("SwitchId", typeof(string), context, SwitchId, false));
            lstAudits.Add(new ScriptArgument("Connected", typeof(bool), context, Connected, false));
            lstAudits.Add(new ScriptArgument("PoolName", typeof(string), context, PoolName, false));
            lstAudits.Add(new ScriptArgument("MacAddress", typeof(string), context, MacAddress, false));
            lstAudits.Add(new ScriptArgument("DynamicMacAddressEnabled", typeof(bool), context, DynamicMacAddressEnabled, false));
            lstAudits.Add(new ScriptArgument("MacAddressSpoofing", typeof(string), context, MacAddressSpoofing, false));
            lstAudits.Add(new ScriptArgument("AllowTeaming", typeof(string), context, AllowTeaming, false));
            lstAudits.Add(new ScriptArgument("VirtualSubnetId", typeof(int), context, VirtualSubnetId, false));
            lstAudits.Add(new ScriptArgument("VMQWeight", typeof(int), context, VMQWeight, false));
            lstAudits.Add(new ScriptArgument("VMQUsage", typeof(string), context, VMQUsage, false));
            lstAudits.Add(new ScriptArgument("IOVWeight", typeof(int), context, IOVWeight, false));
            lstAudits.Add(new ScriptArgument("IOVUsage", typeof(string), context, IOVUsage, false));
            lstAudits.Add(new ScriptArgument("BandwidthPercentage", typeof(string), context, BandwidthPercentage, false));
            lstAudits.Add(new ScriptArgument("Status", typeof(string), context, Status, false));
            lstAudits.Add(new ScriptArgument("IPAddresses", typeof(string), context, IPAddresses, false));
            // Result is inherited from ScriptActivity and added after all twenty adapter outputs.
            lstAudits.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            #endregion * Prepare output argments

            // Runs the complete list through ExecuteDebug, which takes no runspace type or output
            // format.
            ExecuteDebug(lstAudits);
        }
        #endregion * Execute
    }
}
