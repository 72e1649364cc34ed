/*
 * Builds a workflow activity that takes a VM name, an export-all flag and an export path, packs
 * them with a Result slot into a list of ScriptArgument objects, and passes that list to
 * ExecuteDebug. CacheMetadata runs at design time and checks the display strings of the inputs,
 * with the VMName check depending on the export-all flag. Execute runs per execution: it resets
 * the inherited m_dicRunParameters, adds each input together with its linked item, and appends
 * Result last.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    ///  DataProvider:HyperV
    ///  Category:Snapshot &amp;&amp; VirtualMachine
    /// </summary>
    public sealed class ExportVM : ScriptActivity
    {
        #region Designer's Arguments

        #region ----- InArgument<string> VMName (Required):VMName -----

        /// <summary>
        /// Each input is a group of four properties: the value itself, a display string that
        /// CacheMetadata checks, an object item registered with AddLinkedOjbect under the same
        /// name, and an item-property string passed into the ScriptArgument.
        /// </summary>
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        #endregion

        #region ----- InArgument<bool> ExportAll (Required) Default-Value: False:ExportAll -----

        public InArgument<bool> ExportAll { get; set; }
        public string ExportAll_DisplayArg { get; set; }
        public InArgument<object> ExportAll_Item { get; set; }
        public string ExportAll_ItemProp { get; set; }

        #endregion

        #region ----- InArgument<string> ExportPath (Required):ExportPath -----

        public InArgument<string> ExportPath { get; set; }
        public string ExportPath_DisplayArg { get; set; }
        public InArgument<object> ExportPath_Item { get; set; }
        public string ExportPath_ItemProp { get; set; }
        #endregion

        #endregion

        #region Constructors

        public ExportVM()
        {
            this.DisplayName = Activity_ResourceText.ExportVM_DisplayName;
            // The implicit conversion wraps false in a literal expression, so an unset flag starts
            // as false and the CacheMetadata check sees the text "False".
            ExportAll = (InArgument<bool>) false;
        }

        #endregion

        #region Overrides

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Verify Properties with no default values have values set
            base.CacheMetadata(metadata);

            // Validate that required arguments are not null
            if (ExportAll != null && "False".Equals(ExportAll.Expression.ToString()))
            {
                // The comparison is case-sensitive against the text bool.ToString gives, so only a
                // literal false triggers the VMName check. A literal true, or a bound expression
                // whose text differs, skips it, letting an export of all machines run with no
                // name.
                ValidateRequiredString(metadata, Activity_ResourceText.ExportVM_IP_VMName_Label, VMName_DisplayArg);
            }
            // ExportPath is checked whatever the flag holds.
            ValidateRequiredString(metadata, Activity_ResourceText.ExportVM_IP_ExportPath_Label, ExportPath_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
            // The inherited collection is emptied at the start of every run, so nothing left by an
            // earlier Execute on this instance carries into this one.
            m_dicRunParameters.Clear();

            //Required
            #region ----- Set required attributes -----

            lScriptArguments.Add(new ScriptArgument("VMName",
                VMName_ItemProp,
                typeof (string),
                VMName.Get(context),
                VMName.Direction.ToString(),
                true));
            // The linked item is stored under the same key as the ScriptArgument name, "VMName",
            // so the two can be matched by name.
            AddLinkedOjbect("VMName", VMName_Item.Get(context));

            // The flag goes in typed as bool, and ExportAll.Get returns the literal false from the
            // constructor when nothing else was bound.
            lScriptArguments.Add(new ScriptArgument("ExportAll",
                ExportAll_ItemProp,
                typeof (bool),
                ExportAll.Get(context),
                ExportAll.Direction.ToString(),
                true));
            AddLinkedOjbect("ExportAll", ExportAll_Item.Get(context));

            lScriptArguments.Add(new ScriptArgument("ExportPath",
                ExportPath_ItemProp,
                typeof (string),
                ExportPath.Get(context),
                ExportPath.Direction.ToString(),
                true));
            AddLinkedOjbect("ExportPath", ExportPath_Item.Get(context));
            #endregion

            #region ----- Result -----

            // Result uses the output form of the constructor: the context and the OutArgument
            // instead of a value and item property, with false as the last flag where the inputs
            // pass true.
            lScriptArguments.Add(new ScriptArgument("Result",
                typeof (int),
                context,
                this.Result,
                false));

            #endregion

            // The list reaches ExecuteDebug only once it is complete, ordered VMName, ExportAll,
            // ExportPath, then Result.
            ExecuteDebug(lScriptArguments);
        }

        #endregion
    }
}
