/*
 * Gets a folder's total size and file count from a script. Recurse and Force default to true, and
 * CacheMetadata requires only the Folder display text. Execute passes Folder with its linked item,
 * Recurse, Force, and the Result, SizeInfo and FileCount outputs to ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    public sealed class FolderSize : ScriptActivity
    {
        public FolderSize()
        {
            this.DisplayName = Activity_ResourceText.FolderSize_DisplayName;
            // Both flags start true through the implicit bool-to-InArgument conversion, the
            // opposite of the false Recurse default in the search activities.
            Recurse = true;
            Force = true;
        }

        public InArgument<string> Folder
        {
            get;
            set;
        }

        public string Folder_DisplayArg { get; set; }

        public InArgument<object> Folder_Item { get; set; }

        public string Folder_ItemProp { get; set; }

        public InArgument<bool> Recurse
        {
            get;
            set;
        }

        public InArgument<bool> Force
        {
            get;
            set;
        }

        public OutArgument<double> SizeInfo
        {
            get;
            set;
        }

        public OutArgument<double> FileCount
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.FolderSize_IP_Folder_Label, Folder_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            List<ScriptArgument> arguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("Folder", Folder_ItemProp, typeof(String), Folder.Get(context), Folder.Direction.ToString(), true));
            AddLinkedOjbect("Folder", Folder_Item.Get(context));
            arguments.Add(new ScriptArgument("Recurse", typeof(String), Recurse.Get(context), Recurse.Direction.ToString(), true));
            // Force is sent under the script argument name "Hidden", so the script sees Hidden,
            // not Force.
            arguments.Add(new ScriptArgument("Hidden", typeof(String), Force.Get(context), Force.Direction.ToString(), true));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            // Result is added before the two outputs here; the outputs carry the context and their
            // OutArgument objects rather than values.
            arguments.Add(new ScriptArgument("SizeInfo", typeof(int), context, SizeInfo));
            arguments.Add(new ScriptArgument("FileCount", typeof(int), context, FileCount));
            ExecuteDebug(arguments);
        }
    }
}
