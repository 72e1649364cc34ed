/*
 * Lists files and folders under Folder that match Filter by building a script call. The
 * constructor makes Recurse default to false, and CacheMetadata demands display text for Folder
 * and Filter. Execute turns each input and its linked item into script arguments, adds
 * AssemblyName, and registers Files and Result as outputs before calling ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    /// <summary>
    /// Get file/folder list by specified filter. If Recurse = true than get the search of each sub-folders.
    /// </summary>
    public sealed class FileSearch : ScriptActivity
    {
        public FileSearch()
        {
            this.DisplayName = Activity_ResourceText.FileSearch_DisplayName;
            // Assigning a bool relies on the implicit conversion to InArgument<bool>, so Recurse
            // is a literal false unless the designer binds something else.
            Recurse = false;
        }

        public InArgument<string> Folder
        {
            get;
            set;
        }

        public string Folder_DisplayArg { get; set; }

        public InArgument<object> Folder_Item { get; set; }

        public string Folder_ItemProp { get; set; }

        public InArgument<string> Filter
        {
            get;
            set;
        }

        public string Filter_DisplayArg { get; set; }

        public InArgument<object> Filter_Item { get; set; }

        public string Filter_ItemProp { get; set; }

        public InArgument<bool> Recurse
        {
            get;
            set;
        }

        public InArgument<object> Recurse_Item { get; set; }

        public OutArgument<IEnumerable<Object>> Files
        {
            get;
            set;
        }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.FileSearch_IP_Folder_Label, Folder_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.FileSearch_IP_Filter_Label, Filter_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared before arguments are linked, so entries from an earlier run do not carry
            // into this one.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Folder", Folder_ItemProp, typeof(String), Folder.Get(context), Folder.Direction.ToString(), true));
            AddLinkedOjbect("Folder", Folder_Item.Get(context));
            arguments.Add(new ScriptArgument("Filter", Filter_ItemProp, typeof(String), Filter.Get(context), Filter.Direction.ToString(), true));
            AddLinkedOjbect("Filter", Filter_Item.Get(context));
            // Recurse has no DisplayArg check, but its linked Recurse_Item is still registered
            // under the same name.
            arguments.Add(new ScriptArgument("Recurse", typeof(Boolean), Recurse.Get(context), Recurse.Direction.ToString(), true));
            AddLinkedOjbect("Recurse", Recurse_Item.Get(context));
            arguments.Add(new ScriptArgument("AssemblyName", typeof(String), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // Files is declared as IEnumerable<Object>, so callers get untyped elements and must
            // cast them.
            arguments.Add(new ScriptArgument("Files", typeof(IEnumerable<Object>), context, Files));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(arguments);
        }
    }
}
