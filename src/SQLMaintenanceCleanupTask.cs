/*
 * Declares a workflow activity for a cleanup task. It puts nine optional inputs into an ordered
 * list of ScriptArgument values, each with its linked object, and passes the list to ExecuteDebug
 * from the ScriptActivity base. The constructor gives two inputs default values. No input carries
 * RequiredArgument or a ValidateRequiredString check. DeletedFiles and the inherited Result go
 * into the same list as output bindings with the context.
 */
using PolicyExecutionEngine.PolicyExecutor.ResultFormatters;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Validation;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace PolicyExecutor
{
    public sealed class SQLMaintenanceCleanupTask : ScriptActivity
    {
        public SQLMaintenanceCleanupTask() : base()
        {
            this.DisplayName = "SQL Cleanup Maintenance Task";
            // String and int literals convert implicitly to InArgument<string> and
            // InArgument<int>, so a new activity starts with DeleteOption "BACKUP" and AgeRange 4
            // until the workflow replaces them.
            this.DeleteOption = "BACKUP";
            this.AgeRange = 4;
        }
        /// <summary>
        /// The remaining inputs get no default in the constructor, so they stay null until the
        /// workflow binds them.
        /// </summary>
        public InArgument<string> Computer { get; set; }
        /// <summary>
        /// Each input follows the same four-member pattern: value argument, display string, linked
        /// item argument and item property name.
        /// </summary>
        public string Computer_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }
        public InArgument<string> DeleteOption { get; set; }
        public string DeleteOption_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> DeleteOption_Item { get; set; }
        public string DeleteOption_ItemProp { get; set; }
        public InArgument<string> FileToDelete { get; set; }
        public string FileToDelete_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> FileToDelete_Item { get; set; }
        public string FileToDelete_ItemProp { get; set; }
        public InArgument<string> FolderLocation { get; set; }
        public string FolderLocation_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> FolderLocation_Item { get; set; }
        public string FolderLocation_ItemProp { get; set; }
        public InArgument<string> FilesExtension { get; set; }
        public string FilesExtension_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> FilesExtension_Item { get; set; }
        public string FilesExtension_ItemProp { get; set; }
        /// <summary>
        /// UseFileAge and DeleteSpecificFile are bool and AgeRange is int; each ScriptArgument in
        /// Execute declares the matching typeof, so the declared type and the value agree.
        /// </summary>
        public InArgument<bool> UseFileAge { get; set; }
        public string UseFileAge_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> UseFileAge_Item { get; set; }
        public string UseFileAge_ItemProp { get; set; }
        public InArgument<bool> DeleteSpecificFile { get; set; }
        public string DeleteSpecificFile_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> DeleteSpecificFile_Item { get; set; }
        public string DeleteSpecificFile_ItemProp { get; set; }
        public InArgument<int> AgeRange { get; set; }
        public string AgeRange_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> AgeRange_Item { get; set; }
        public string AgeRange_ItemProp { get; set; }
        public InArgument<string> RangeOption { get; set; }
        public string RangeOption_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> RangeOption_Item { get; set; }
        public string RangeOption_ItemProp { get; set; }
        /// <summary>
        /// The only declared output besides the inherited Result; its element type is object, so
        /// callers receive untyped items.
        /// </summary>
        public OutArgument<IEnumerable<object>> DeletedFiles { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Only base metadata is registered; no input here is checked with
            // ValidateRequiredString, unlike the SQL shrink activities.
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // Obtain the runtime value of the input arguments
            List<ScriptArgument> lstParameters = new List<ScriptArgument>();
            // Cleared before adding, so values from a previous execution of this instance are not
            // mixed into this run.
            m_dicRunParameters.Clear();

            // Each input contributes its name, the _ItemProp string, its declared type, the value
            // read from the context and its direction text; the matching _Item value goes
            // separately to AddLinkedOjbect under the same name.
            lstParameters.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), Computer.Get(context), this.Computer.Direction.ToString()));
            this.AddLinkedOjbect("Computer", Computer_Item.Get(context));

            lstParameters.Add(new ScriptArgument("DeleteOption", this.DeleteOption_ItemProp, typeof(string), DeleteOption.Get(context), this.DeleteOption.Direction.ToString()));
            this.AddLinkedOjbect("DeleteOption", DeleteOption_Item.Get(context));

            lstParameters.Add(new ScriptArgument("FileToDelete", this.FileToDelete_ItemProp, typeof(string), FileToDelete.Get(context), this.FileToDelete.Direction.ToString()));
            this.AddLinkedOjbect("FileToDelete", FileToDelete_Item.Get(context));

            lstParameters.Add(new ScriptArgument("FolderLocation", this.FolderLocation_ItemProp, typeof(string), FolderLocation.Get(context), this.FolderLocation.Direction.ToString()));
            this.AddLinkedOjbect("FolderLocation", FolderLocation_Item.Get(context));

            lstParameters.Add(new ScriptArgument("FilesExtension", this.FilesExtension_ItemProp, typeof(string), FilesExtension.Get(context), this.FilesExtension.Direction.ToString()));
            this.AddLinkedOjbect("FilesExtension", FilesExtension_Item.Get(context));

            lstParameters.Add(new ScriptArgument("UseFileAge", this.UseFileAge_ItemProp, typeof(bool), UseFileAge.Get(context), this.UseFileAge.Direction.ToString()));
            this.AddLinkedOjbect("UseFileAge", UseFileAge_Item.Get(context));

            lstParameters.Add(new ScriptArgument("DeleteSpecificFile", this.DeleteSpecificFile_ItemProp, typeof(bool), DeleteSpecificFile.Get(context), this.DeleteSpecificFile.Direction.ToString()));
            this.AddLinkedOjbect("DeleteSpecificFile", DeleteSpecificFile_Item.Get(context));

            lstParameters.Add(new ScriptArgument("AgeRange", this.AgeRange_ItemProp, typeof(int), AgeRange.Get(context), this.AgeRange.Direction.ToString()));
            this.AddLinkedOjbect("AgeRange", AgeRange_Item.Get(context));

            lstParameters.Add(new ScriptArgument("RangeOption", this.RangeOption_ItemProp, typeof(string), RangeOption.Get(context), this.RangeOption.Direction.ToString()));
            this.AddLinkedOjbect("RangeOption", RangeOption_Item.Get(context));

            // Outputs use a different constructor that takes the context and the OutArgument
            // itself, because an OutArgument can only be assigned through an activity context.
            // This activity adds no AssemblyName entry.
            lstParameters.Add(new ScriptArgument("DeletedFiles", typeof(IEnumerable<object>), (ActivityContext)context, this.DeletedFiles, false));
            lstParameters.Add(new ScriptArgument("Result", typeof(int), (ActivityContext)context, this.Result, false));
            // The whole list, in the order built above, is handed to the base class in one call.
            ExecuteDebug(lstParameters);
        }
    }
}
