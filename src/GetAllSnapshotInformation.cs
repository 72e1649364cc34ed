/*
 * Defines an activity that takes a VM name and gives ExecuteDebug a list of ScriptArgument objects
 * holding that name plus three output slots: a snapshot collection, a snapshot count and Result.
 * CacheMetadata rejects a missing VMName display string. Execute clears the inherited
 * m_dicRunParameters, adds the input with its linked item, then the outputs in declaration order.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    ///  DataProvider:HyperV
    ///  Category:Snapshot &amp;&amp; VirtualMachine
    /// </summary>
    public sealed class GetAllSnapshotInformation : ScriptActivity
    {
        #region Designer's Arguments

        #region ----- InArgument<string> VMName (Required):VMName -----

        /// <summary>
        /// VMName follows the four-property input pattern: the value, its display string for
        /// validation, a linked object item, and an item-property string for the ScriptArgument.
        /// </summary>
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        #endregion

        #region ----- OutArgument<IEnumerable<object>> SnapshotList -----

        /// <summary>
        /// Outputs have no display, item or item-property companions; each is handed to
        /// ScriptArgument together with the activity context.
        /// </summary>
        public OutArgument<IEnumerable<object>> SnapshotList { get; set; }

        #endregion

        #region ----- OutArgument<int> SnapshotCount -----

        public OutArgument<int> SnapshotCount { get; set; }

        #endregion

        #endregion

        #region Constructors

        public GetAllSnapshotInformation()
        {
            this.DisplayName = Activity_ResourceText.GetAllSnapshotInformation_DisplayName;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The base registration runs first; VMName is then the only input checked, and it is the
        /// DisplayArg string, not the InArgument, that ValidateRequiredString receives.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Verify Properties with no default values have values set
            base.CacheMetadata(metadata);

            // Validate that required arguments are not null
            ValidateRequiredString(metadata, Activity_ResourceText.GetAllSnapshotInformation_IP_VMName_Label, VMName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
            // Emptied on every run so entries from a previous Execute on this instance do not
            // remain.
            m_dicRunParameters.Clear();

            //Required
            #region ----- Set required attributes -----

            lScriptArguments.Add(new ScriptArgument("VMName",
                VMName_ItemProp,
                typeof (string),
                VMName.Get(context),
                VMName.Direction.ToString(),
                true));
            // The item is registered under "VMName", the same name the ScriptArgument above uses.
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            #endregion

            #region ----- SnapshotList -----

            // The declared type is IEnumerable<object>, so the collection's element type is not
            // narrowed here.
            lScriptArguments.Add(new ScriptArgument("SnapshotList",
                typeof (IEnumerable<object>),
                context,
                SnapshotList,
                false));

            #endregion

            #region ----- SnapshotCount -----

            // SnapshotCount is a separate int output, not computed from SnapshotList in this
            // class.
            lScriptArguments.Add(new ScriptArgument("SnapshotCount",
                typeof (int),
                context,
                SnapshotCount,
                false));

            #endregion

            #region ----- Result -----

            // Result is always the last entry, after the activity-specific outputs.
            lScriptArguments.Add(new ScriptArgument("Result",
                typeof (int),
                context,
                this.Result,
                false));

            #endregion

            // The full list of one input and three outputs is passed in a single call.
            ExecuteDebug(lScriptArguments);
        }

        #endregion
    }
}
