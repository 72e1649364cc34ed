/*
 * Workflow activity that passes a folder path and its linked object to ExecuteDebug, along with
 * two output arguments, FolderInfo and Result. CacheMetadata checks only the folder display text.
 * Execute clears the shared dictionary, adds the input, and then adds both outputs using the
 * context together with the argument objects themselves.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Activities.XamlIntegration;

using GVCommon;

namespace PolicyExecutor
{
    public sealed class CreateFolder : ScriptActivity
    {
        public InArgument<string> Folder { get; set; }
        public string Folder_DisplayArg { get; set; }
        public InArgument<Object> Folder_Item { get; set; }
        public string Folder_ItemProp { get; set; }

        /// <summary>
        /// FolderInfo is an output, so it has no display text or ItemProp property.
        /// </summary>
        public OutArgument<string> FolderInfo { get; set; }
        public OutArgument<Object> FolderInfo_Item { get; set; }

        public CreateFolder() : base()
        {
            // No argument defaults are set here.
            this.DisplayName = Activity_ResourceText.CreateFolder_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.CreateFolder_IP_Folder_Label, Folder_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // Clearing comes before AddLinkedOjbect, so only this run's linked object is present.
            m_dicRunParameters.Clear();
            
            lstScriptArgument.Add(new ScriptArgument("Folder", this.Folder_ItemProp, typeof(string), this.Folder.Get(context), this.Folder.Direction.ToString(), true));
            AddLinkedOjbect("Folder", this.Folder_Item.Get(context));

            // Like Result, FolderInfo is passed as the OutArgument object together with the
            // context rather than as a value.
            lstScriptArgument.Add(new ScriptArgument("FolderInfo", typeof(string), context, FolderInfo,  false));
            
            // Result is the last entry, following FolderInfo.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(lstScriptArgument);
        }
    }
}
