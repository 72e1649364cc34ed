/*
 * Defines an activity that takes a VM file path, a clone flag and four further path inputs, and
 * gives ExecuteDebug a list of ScriptArgument objects holding them in declaration order, followed
 * by a Result slot. CacheMetadata checks only the VMFilePath display string. The constructor gives
 * the clone flag a default of false. Execute clears the inherited m_dicRunParameters, adds each
 * input with its linked item under the same name, and then appends Result.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    ///  DataProvider:HyperV
    ///  Category:Snapshot
    /// </summary>
    public sealed class ImportVM : ScriptActivity
    {
        #region Designer's Arguments

        #region ----- InArgument<string> VMFilePath (Required):VMFilePath -----

        /// <summary>
        /// Inputs use the four-property pattern: value, display string for design-time checks,
        /// object item registered via AddLinkedOjbect, and an item-property string carried into the
        /// ScriptArgument.
        /// </summary>
        public InArgument<string> VMFilePath { get; set; }
        public string VMFilePath_DisplayArg { get; set; }
        public InArgument<object> VMFilePath_Item { get; set; }
        public string VMFilePath_ItemProp { get; set; }
        #endregion

        #region ----- InArgument<bool> Clone (Required) Default-Value: False:Clone -----

        /// <summary>
        /// Clone has the same four companions as the string inputs but is typed bool.
        /// </summary>
        public InArgument<bool> Clone { get; set; }
        public string Clone_DisplayArg { get; set; }
        public InArgument<object> Clone_Item { get; set; }
        public string Clone_ItemProp { get; set; }

        #endregion

        #region ----- InArgument<string> VHDPath (Required):VHDPath -----

        /// <summary>
        /// VHDPath, SnapshotPath, SmartPagingFilePath and VhdSourcePath share one shape; Execute
        /// passes each through as typeof(string) under its property name.
        /// </summary>
        public InArgument<string> VHDPath { get; set; }
        public string VHDPath_DisplayArg { get; set; }
        public InArgument<object> VHDPath_Item { get; set; }
        public string VHDPath_ItemProp { get; set; }
        #endregion

        #region ----- InArgument<string> SnapshotPath (Required):SnapshotPath -----

        public InArgument<string> SnapshotPath { get; set; }
        public string SnapshotPath_DisplayArg { get; set; }
        public InArgument<object> SnapshotPath_Item { get; set; }
        public string SnapshotPath_ItemProp { get; set; }
        #endregion

        #region ----- InArgument<string> SmartPagingFilePath (Required):SmartPagingFilePath -----

        public InArgument<string> SmartPagingFilePath { get; set; }
        public string SmartPagingFilePath_DisplayArg { get; set; }
        public InArgument<object> SmartPagingFilePath_Item { get; set; }
        public string SmartPagingFilePath_ItemProp { get; set; }
        #endregion

        #region ----- InArgument<string> VhdSourcePath (Required):VhdSourcePath -----

        public InArgument<string> VhdSourcePath { get; set; }
        public string VhdSourcePath_DisplayArg { get; set; }
        public InArgument<object> VhdSourcePath_Item { get; set; }
        public string VhdSourcePath_ItemProp { get; set; }
        #endregion

        #endregion

        #region Constructors

        public ImportVM()
        {
            this.DisplayName = Activity_ResourceText.ImportVM_DisplayName;
            // The implicit conversion wraps false in a literal, so Clone.Get yields false when
            // nothing else is bound.
            Clone = (InArgument<bool>) false;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Of the six inputs only VMFilePath's display string is checked here; the others are sent
        /// as whatever they hold.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Verify Properties with no default values have values set
            base.CacheMetadata(metadata);

            // Validate that required arguments are not null
            ValidateRequiredString(metadata, Activity_ResourceText.ImportVM_IP_VMFilePath_Label, VMFilePath_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
            // Emptied per run so nothing from an earlier Execute on this instance carries over.
            m_dicRunParameters.Clear();

            //Required
            #region ----- Set required attributes -----

            lScriptArguments.Add(new ScriptArgument("VMFilePath",
                VMFilePath_ItemProp,
                typeof (string),
                VMFilePath.Get(context),
                VMFilePath.Direction.ToString(),
                true));
            AddLinkedOjbect("VMFilePath", VMFilePath_Item.Get(context));

            // Clone is the only bool input and is passed with typeof(bool).
            lScriptArguments.Add(new ScriptArgument("Clone",
                Clone_ItemProp,
                typeof (bool),
                Clone.Get(context),
                Clone.Direction.ToString(),
                true));
            AddLinkedOjbect("Clone", Clone_Item.Get(context));

            lScriptArguments.Add(new ScriptArgument("VHDPath",
                VHDPath_ItemProp,
                typeof (string),
                VHDPath.Get(context),
                VHDPath.Direction.ToString(),
                true));
            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));

            lScriptArguments.Add(new ScriptArgument("SnapshotPath",
                SnapshotPath_ItemProp,
                typeof (string),
                SnapshotPath.Get(context),
                SnapshotPath.Direction.ToString(),
                true));
            AddLinkedOjbect("SnapshotPath", SnapshotPath_Item.Get(context));

            lScriptArguments.Add(new ScriptArgument("SmartPagingFilePath",
                SmartPagingFilePath_ItemProp,
                typeof (string),
                SmartPagingFilePath.Get(context),
                SmartPagingFilePath.Direction.ToString(),
                true));
            AddLinkedOjbect("SmartPagingFilePath", SmartPagingFilePath_Item.Get(context));

            lScriptArguments.Add(new ScriptArgument("VhdSourcePath",
                VhdSourcePath_ItemProp,
                typeof (string),
                VhdSourcePath.Get(context),
                VhdSourcePath.Direction.ToString(),
                true));
            // The last path input is keyed "VhdSourcePath", matching its ScriptArgument name like
            // every other input.
            AddLinkedOjbect("VhdSourcePath", VhdSourcePath_Item.Get(context));
            #endregion

            #region ----- Result -----

            // Result follows all six inputs, using the output constructor with the context and
            // false as the final flag.
            lScriptArguments.Add(new ScriptArgument("Result",
                typeof (int),
                context,
                this.Result,
                false));

            #endregion

            // The list holds six inputs then Result, in that order.
            ExecuteDebug(lScriptArguments);
        }

        #endregion
    }
}
