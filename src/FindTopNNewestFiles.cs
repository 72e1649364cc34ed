/*
 * Returns up to Count of the newest files or folders under Folder that match Filter by delegating
 * to a script. Recurse defaults to false in the constructor, and CacheMetadata checks that Folder,
 * Filter and Count were given display text. Execute builds the ScriptArgument list in a fixed
 * order, linking each bindable input to its item object, before ExecuteDebug runs it.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    public sealed class FindTopNNewestFiles : ScriptActivity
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

        public InArgument<double> Count
        {
            get;
            set;
        }

        public string Count_DisplayArg { get; set; }

        public InArgument<object> Count_Item { get; set; }

        public string Count_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> FileList
        {
            get;
            set;
        }

        public FindTopNNewestFiles()
        {
            this.DisplayName = Activity_ResourceText.FindTopNNewestFiles_DisplayName;
            // The implicit conversion turns false into an InArgument<bool>, giving an unconfigured
            // activity a defined Recurse value.
            Recurse = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.FindTopNNewestFiles_IP_Folder_Label, Folder_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.FindTopNNewestFiles_IP_Filter_Label, Filter_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.FindTopNNewestFiles_IP_Count_Label, Count_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            // Cleared at the start of each run, so state from a previous Execute on this instance
            // is not reused.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Folder", Folder_ItemProp, typeof(String), Folder.Get(context), Folder.Direction.ToString(), true));
            AddLinkedOjbect("Folder", Folder_Item.Get(context));
            arguments.Add(new ScriptArgument("Filter", Filter_ItemProp, typeof(String), Filter.Get(context), Filter.Direction.ToString(), true));
            AddLinkedOjbect("Filter", Filter_Item.Get(context));
            // Recurse is sent by value only; unlike Folder, Filter and Count, it has no linked
            // item.
            arguments.Add(new ScriptArgument("Recurse", typeof(String), Recurse.Get(context), Recurse.Direction.ToString(), true));
            // Count travels as a double with its ItemProp, then AddLinkedOjbect pairs it with
            // Count_Item under the same name.
            arguments.Add(new ScriptArgument("Count", Count_ItemProp, typeof(double), Count.Get(context), Count.Direction.ToString(), true));
            AddLinkedOjbect("Count", Count_Item.Get(context));
            arguments.Add(new ScriptArgument("AssemblyName", typeof(String), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // FileList and Result are registered with the context and their argument objects
            // instead of values.
            arguments.Add(new ScriptArgument("FileList", typeof(IEnumerable<object>), context, FileList));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(arguments);
        }
    }
}
