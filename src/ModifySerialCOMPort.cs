/*
 * Defines an activity that takes a VM name, a COM port id and a path, and gives ExecuteDebug a
 * list of ScriptArgument objects holding them, followed by a Result slot. CacheMetadata checks
 * only the VMName display string; ComPortID relies on the RequiredArgument attribute instead.
 * Execute clears the inherited m_dicRunParameters and registers linked items for VMName and Path.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    ///  DataProvider:HyperV
    ///  Category:VirtualMachine
    /// </summary>
    public sealed class ModifySerialCOMPort : ScriptActivity
    {
        #region Designer's Arguments

        #region ----- InArgument<string> VMName (Required):VMName -----

        /// <summary>
        /// VMName uses the four-property pattern: value, display string checked at design time,
        /// linked object item, and item-property string.
        /// </summary>
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        #endregion

        #region ----- InArgument<string> ComPortID (Required):ComPortID -----

        /// <summary>
        /// ComPortID has only the value property, with no display, item or item-property
        /// companions. The workflow runtime's required-argument validation covers it, since no
        /// ValidateRequiredString call mentions it.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> ComPortID { get; set; }

        #endregion

        #region ----- InArgument<string> Path -----

        /// <summary>
        /// Path has the full set of companions but is not marked required and is not checked in
        /// CacheMetadata.
        /// </summary>
        public InArgument<string> Path { get; set; }
        public string Path_DisplayArg { get; set; }
        public InArgument<object> Path_Item { get; set; }
        public string Path_ItemProp { get; set; }
        #endregion

        #endregion

        #region Constructors

        public ModifySerialCOMPort()
        {
            this.DisplayName = Activity_ResourceText.ModifySerialCOMPort_DisplayName;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Only VMName's display string goes through ValidateRequiredString.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Verify Properties with no default values have values set
            base.CacheMetadata(metadata);

            // Validate that required arguments are not null
            ValidateRequiredString(metadata, Activity_ResourceText.ModifySerialCOMPort_IP_VMName_Label, VMName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
            // Emptied per run so nothing from an earlier Execute on this instance carries over.
            m_dicRunParameters.Clear();

            //Required
            #region ----- Set required attributes -----

            lScriptArguments.Add(new ScriptArgument("VMName",
                VMName_ItemProp,
                typeof (string),
                VMName.Get(context),
                VMName.Direction.ToString(),
                true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));

            // This input uses the constructor with no item-property string, and no AddLinkedOjbect
            // call follows it, because ComPortID has no item companion.
            lScriptArguments.Add(new ScriptArgument("ComPortID",
                typeof (string),
                ComPortID.Get(context),
                ComPortID.Direction.ToString(),
                true));

            lScriptArguments.Add(new ScriptArgument("Path",
                Path_ItemProp,
                typeof (string),
                Path.Get(context),
                Path.Direction.ToString(),
                true));
            // Path's linked item is keyed "Path", matching its ScriptArgument name.
            AddLinkedOjbect("Path", Path_Item.Get(context));
            #endregion

            #region ----- Result -----

            lScriptArguments.Add(new ScriptArgument("Result",
                typeof (int),
                context,
                this.Result,
                false));

            #endregion

            // The list reaches ExecuteDebug in the order VMName, ComPortID, Path, then Result.
            ExecuteDebug(lScriptArguments);
        }

        #endregion
    }
}
