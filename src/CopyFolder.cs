/*
 * Workflow activity that passes a folder name and a destination, each paired with a linked object,
 * plus the Result output to ExecuteDebug as a list of ScriptArgument entries. CacheMetadata
 * reports an error when either display text is missing. Execute clears the shared run-parameter
 * dictionary, reads the two inputs in the current context, registers their linked objects under
 * the same names, and then adds Result.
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
    public sealed class CopyFolder : ScriptActivity
    {
        /// <summary>
        /// FolderName's _DisplayArg is what validation checks, and its _ItemProp string travels
        /// with the value into the ScriptArgument.
        /// </summary>
        public InArgument<string> FolderName { get; set; }
        public string FolderName_DisplayArg { get; set; }
        public InArgument<Object> FolderName_Item { get; set; }
        public string FolderName_ItemProp { get; set; }

        public InArgument<string> Destination { get; set; }
        public string Destination_DisplayArg { get; set; }
        public InArgument<Object> Destination_Item { get; set; }
        public string Destination_ItemProp { get; set; }
        
        public CopyFolder(): base()
        {
            // Only the display name is set, because neither input has a default.
            this.DisplayName = Activity_ResourceText.CopyFolder_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Both checks run after base.CacheMetadata and look at the display text, not at the
            // bound InArgument.
            ValidateRequiredString(metadata, Activity_ResourceText.CopyFolder_IP_FolderName_Label, FolderName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.CopyFolder_IP_Destination_Label, Destination_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // This is an instance field, so it is emptied first to keep parameters from an earlier
            // run out of this one.
            m_dicRunParameters.Clear();
            
            // The name string passed here is also the key handed to AddLinkedOjbect just below.
            lstScriptArgument.Add(new ScriptArgument("FolderName", this.FolderName_ItemProp, typeof(string), this.FolderName.Get(context), this.FolderName.Direction.ToString(), true));
            AddLinkedOjbect("FolderName", this.FolderName_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("Destination", this.Destination_ItemProp, typeof(string), this.Destination.Get(context), this.Destination.Direction.ToString(), true));
            // Destination_Item is read in this context even when it is bound to nothing but null.
            AddLinkedOjbect("Destination", this.Destination_Item.Get(context));

            // Result is passed as the argument object plus the context, not as a value read
            // through Get.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(lstScriptArgument);
        }
    }
}
