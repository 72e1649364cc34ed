/*
 * Reads a folder's last modification date by delegating to a script. CacheMetadata checks that the
 * Folder display text was set, and Execute passes Folder with its linked item, then the Date and
 * Result outputs, to ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    public sealed class FolderModificationDate : ScriptActivity
    {
        public FolderModificationDate()
        {
            this.DisplayName = Activity_ResourceText.FolderModificationDate_DisplayName;
        }

        public InArgument<string> Folder
        {
            get;
            set;
        }

        public string Folder_DisplayArg { get; set; }

        public InArgument<object> Folder_Item { get; set; }

        public string Folder_ItemProp { get; set; }

        public OutArgument<DateTime> Date
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Validation uses the display string because it runs when metadata is cached, with no
            // context yet.
            ValidateRequiredString(metadata, Activity_ResourceText.FolderModificationDate_IP_Folder_Label, Folder_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("Folder", Folder_ItemProp, typeof(String), Folder.Get(context), Folder.Direction.ToString(), true));
            AddLinkedOjbect("Folder", Folder_Item.Get(context));
            // The output is handed over as the context plus the OutArgument, not as a value.
            arguments.Add(new ScriptArgument("Date", typeof(DateTime), context, Date));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(arguments);
        }
    }
}
