/*
 * Counts files in Folder that match Filter by handing the work to a script. CacheMetadata requires
 * display text for Folder and Filter. Execute sends Folder, Filter and Recurse, each with its
 * linked item, plus the FileCount and Result outputs, to ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    /// <summary>
    /// Count of files in special folder by filter criteria. If Recurse = true than count also in all sub-folders
    /// </summary>
    public sealed class FolderFileCount : ScriptActivity
    {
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

        /// <summary>
        /// Lets Recurse be linked to an item; Execute registers it under the key "Recurse".
        /// </summary>
        public InArgument<object> Recurse_Item { get; set; }

        public OutArgument<double> FileCount
        {
            get;
            set;
        }

        /// <summary>
        /// Only the display name is set; unlike the search activities, Recurse gets no default
        /// here, so it holds whatever the designer assigned.
        /// </summary>
        public FolderFileCount()
        {
            this.DisplayName = Activity_ResourceText.FolderFileCount_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.FolderFileCount_IP_Folder_Label, Folder_DisplayArg);
            // Recurse is not validated; only Folder and Filter must have display text.
            ValidateRequiredString(metadata, Activity_ResourceText.FolderFileCount_IP_Filter_Label, Filter_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared before linking, so each run starts from empty run parameters.
            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("Folder", Folder_ItemProp, typeof(String), Folder.Get(context), Folder.Direction.ToString(), true));
            AddLinkedOjbect("Folder", Folder_Item.Get(context));
            arguments.Add(new ScriptArgument("Filter", Filter_ItemProp, typeof(String), Filter.Get(context), Filter.Direction.ToString(), true));
            AddLinkedOjbect("Filter", Filter_Item.Get(context));
            arguments.Add(new ScriptArgument("Recurse", typeof(String), Recurse.Get(context), Recurse.Direction.ToString(), true));
            // Every input here, Recurse included, is paired with its item through AddLinkedOjbect
            // using the same name as its ScriptArgument.
            AddLinkedOjbect("Recurse", Recurse_Item.Get(context));
            arguments.Add(new ScriptArgument("FileCount", typeof(int), context, FileCount));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(arguments);
        }
    }
}
