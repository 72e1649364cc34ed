/*
 * Defines an activity that takes a VM name and a snapshot id and gives ExecuteDebug a list of
 * ScriptArgument objects: the two inputs, thirteen typed output slots describing the snapshot, and
 * Result. CacheMetadata requires display strings for both inputs. Execute clears the inherited
 * m_dicRunParameters, adds each input with its linked item under the same name, then adds the
 * outputs in declaration order with Result last.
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
    public sealed class GetSnapshotInformation : ScriptActivity
    {
        #region Designer's Arguments

        #region ----- InArgument<string> VMName (Required):VMName -----

        /// <summary>
        /// Inputs follow a four-property pattern: the value, a display string checked by
        /// CacheMetadata, an object item passed to AddLinkedOjbect, and an item-property string
        /// passed into the ScriptArgument.
        /// </summary>
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        #endregion

        #region ----- InArgument<string> SnapshotId (Required):SnapshotID -----

        public InArgument<string> SnapshotId { get; set; }
        public string SnapshotId_DisplayArg { get; set; }
        public InArgument<object> SnapshotId_Item { get; set; }
        public string SnapshotId_ItemProp { get; set; }
        #endregion

        #region ----- OutArgument<string> SnapshotType -----

        /// <summary>
        /// Every output from here on is a bare OutArgument with no display, item or item-property
        /// companions. Each is registered in Execute under a name equal to its property name.
        /// </summary>
        public OutArgument<string> SnapshotType { get; set; }

        #endregion

        #region ----- OutArgument<string> VMId -----

        public OutArgument<string> VMId { get; set; }

        #endregion

        #region ----- OutArgument<string> VirtualMachineName -----

        public OutArgument<string> VirtualMachineName { get; set; }

        #endregion

        #region ----- OutArgument<string> State -----

        public OutArgument<string> State { get; set; }

        #endregion

        #region ----- OutArgument<string> Id -----

        public OutArgument<string> Id { get; set; }

        #endregion

        #region ----- OutArgument<string> Name -----

        public OutArgument<string> Name { get; set; }

        #endregion

        #region ----- OutArgument<string> Notes -----

        public OutArgument<string> Notes { get; set; }

        #endregion

        #region ----- OutArgument<string> Path -----

        public OutArgument<string> Path { get; set; }

        #endregion

        #region ----- OutArgument<DateTime> CreationTime -----

        /// <summary>
        /// CreationTime is the only DateTime output; Execute passes typeof(DateTime) for it, so
        /// keep the declaration and that typeof in step when changing either.
        /// </summary>
        public OutArgument<DateTime> CreationTime { get; set; }

        #endregion

        #region ----- OutArgument<bool> IsClustered -----

        /// <summary>
        /// IsClustered and SizeOfSystemFiles are the only non-string, non-date outputs, typed bool
        /// and double respectively; their typeof arguments in Execute match these generic types.
        /// </summary>
        public OutArgument<bool> IsClustered { get; set; }

        #endregion

        #region ----- OutArgument<double> SizeOfSystemFiles -----

        public OutArgument<double> SizeOfSystemFiles { get; set; }

        #endregion

        #region ----- OutArgument<string> ParentSnapshotId -----

        /// <summary>
        /// ParentSnapshotId and ParentSnapshotName are plain string outputs, declared and
        /// registered like the others.
        /// </summary>
        public OutArgument<string> ParentSnapshotId { get; set; }

        #endregion

        #region ----- OutArgument<string> ParentSnapshotName -----

        public OutArgument<string> ParentSnapshotName { get; set; }

        #endregion

        #endregion

        #region Constructors

        public GetSnapshotInformation()
        {
            this.DisplayName = Activity_ResourceText.GetSnapshotInformation_DisplayName;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The base registration runs before the two checks, which receive the DisplayArg strings
        /// rather than the InArguments themselves.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Verify Properties with no default values have values set
            base.CacheMetadata(metadata);

            // Validate that required arguments are not null
            ValidateRequiredString(metadata, Activity_ResourceText.GetSnapshotInformation_IP_VMName_Label, VMName_DisplayArg);
            // Both inputs are required here, unlike activities in this set that check only a VM
            // name.
            ValidateRequiredString(metadata, Activity_ResourceText.GetSnapshotInformation_IP_SnapshotId_Label, SnapshotId_DisplayArg);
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
            // The key "VMName" matches the ScriptArgument name, pairing the linked item with that
            // argument.
            AddLinkedOjbect("VMName", VMName_Item.Get(context));

            lScriptArguments.Add(new ScriptArgument("SnapshotId",
                SnapshotId_ItemProp,
                typeof (string),
                SnapshotId.Get(context),
                SnapshotId.Direction.ToString(),
                true));
            // The snapshot id follows the same pattern, keyed "SnapshotId".
            AddLinkedOjbect("SnapshotId", SnapshotId_Item.Get(context));
            #endregion

            #region ----- SnapshotType -----

            // Outputs use the constructor taking name, type, context and OutArgument, with false
            // as the last flag where inputs pass true.
            lScriptArguments.Add(new ScriptArgument("SnapshotType",
                typeof (string),
                context,
                SnapshotType,
                false));

            #endregion

            #region ----- VMId -----

            lScriptArguments.Add(new ScriptArgument("VMId",
                typeof (string),
                context,
                VMId,
                false));

            #endregion

            #region ----- VirtualMachineName -----

            lScriptArguments.Add(new ScriptArgument("VirtualMachineName",
                typeof (string),
                context,
                VirtualMachineName,
                false));

            #endregion

            #region ----- State -----

            lScriptArguments.Add(new ScriptArgument("State",
                typeof (string),
                context,
                State,
                false));

            #endregion

            #region ----- Id -----

            lScriptArguments.Add(new ScriptArgument("Id",
                typeof (string),
                context,
                Id,
                false));

            #endregion

            #region ----- Name -----

            lScriptArguments.Add(new ScriptArgument("Name",
                typeof (string),
                context,
                Name,
                false));

            #endregion

            #region ----- Notes -----

            lScriptArguments.Add(new ScriptArgument("Notes",
                typeof (string),
                context,
                Notes,
                false));

            #endregion

            #region ----- Path -----

            lScriptArguments.Add(new ScriptArgument("Path",
                typeof (string),
                context,
                Path,
                false));

            #endregion

            #region ----- CreationTime -----

            // typeof(DateTime) must mirror the OutArgument<DateTime> declaration.
            lScriptArguments.Add(new ScriptArgument("CreationTime",
                typeof (DateTime),
                context,
                CreationTime,
                false));

            #endregion

            #region ----- IsClustered -----

            // typeof(bool) mirrors OutArgument<bool>.
            lScriptArguments.Add(new ScriptArgument("IsClustered",
                typeof (bool),
                context,
                IsClustered,
                false));

            #endregion

            #region ----- SizeOfSystemFiles -----

            // typeof(double) mirrors OutArgument<double>.
            lScriptArguments.Add(new ScriptArgument("SizeOfSystemFiles",
                typeof (double),
                context,
                SizeOfSystemFiles,
                false));

            #endregion

            #region ----- ParentSnapshotId -----

            lScriptArguments.Add(new ScriptArgument("ParentSnapshotId",
                typeof (string),
                context,
                ParentSnapshotId,
                false));

            #endregion

            #region ----- ParentSnapshotName -----

            lScriptArguments.Add(new ScriptArgument("ParentSnapshotName",
                typeof (string),
                context,
                ParentSnapshotName,
                false));

            #endregion

            #region ----- Result -----

            // Result comes after all thirteen activity-specific outputs, matching the other
            // activities that end their lists with it.
            lScriptArguments.Add(new ScriptArgument("Result",
                typeof (int),
                context,
                this.Result,
                false));

            #endregion

            // Two inputs, thirteen outputs and Result are passed in one call.
            ExecuteDebug(lScriptArguments);
        }

        #endregion
    }
}
