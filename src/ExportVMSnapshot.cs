/*
 * Exports a named snapshot of a virtual machine to a path by handing three string inputs to the
 * ScriptActivity base. Each input comes as a group of four members: the InArgument value, a
 * _DisplayArg string, an _Item object and an _ItemProp string. CacheMetadata requires all three
 * inputs. Execute turns each group into a ScriptArgument plus a linked object, then passes the
 * list, with Result last, to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity exports the specified VM Snapshot
    /// </summary>
    public sealed class ExportVMSnapshot : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> SnapshotName { get; set; }
        public string SnapshotName_DisplayArg { get; set; }
        public InArgument<object> SnapshotName_Item { get; set; }
        public string SnapshotName_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> Path { get; set; }
        public string Path_DisplayArg { get; set; }
        public InArgument<object> Path_Item { get; set; }
        public string Path_ItemProp { get; set; }
        public ExportVMSnapshot()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ExportVMSnapshot_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata is cached first; then each _DisplayArg is checked as required under
            // its localized label, so VMName, SnapshotName and Path are all checked before the
            // workflow runs.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ExportVMSnapshot_IP_VMName_Label, this.VMName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ExportVMSnapshot_IP_SnapshotName_Label, this.SnapshotName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ExportVMSnapshot_IP_Path_Label, this.Path_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // Each ScriptArgument gets the key, the _ItemProp, the declared type, the value read
            // from this context and the direction name from Enum.GetName; the matching _Item
            // object is then linked under the same key.
            lstArgs.Add(new ScriptArgument("VMName", this.VMName_ItemProp, typeof(string), this.VMName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.VMName.Direction), true));
            AddLinkedOjbect("VMName", this.VMName_Item.Get(context));
            lstArgs.Add(new ScriptArgument("SnapshotName", this.SnapshotName_ItemProp, typeof(string), this.SnapshotName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.SnapshotName.Direction), true));
            AddLinkedOjbect("SnapshotName", this.SnapshotName_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Path", this.Path_ItemProp, typeof(string), this.Path.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Path.Direction), true));
            AddLinkedOjbect("Path", this.Path_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // The list order is VMName, SnapshotName, Path, then Result.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
