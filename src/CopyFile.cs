/*
 * Workflow activity that packs a source file name and a copy name, each with its linked object,
 * plus the Result output into a ScriptArgument list and passes that list to ExecuteDebug.
 * CacheMetadata requires display text for both names before the workflow can run. Execute reads
 * each argument through the current NativeActivityContext, because argument values exist only
 * within a single execution.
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
    public sealed class CopyFile : ScriptActivity
    {
        /// <summary>
        /// The bound value, the display text checked in CacheMetadata, a linked object, and the
        /// ItemProp string sent with the value together describe one input.
        /// </summary>
        public InArgument<string> FileName { get; set; }
        public string FileName_DisplayArg { get; set; }
        public InArgument<Object> FileName_Item { get; set; }
        public string FileName_ItemProp { get; set; }

        public InArgument<string> CopyName { get; set; }
        public string CopyName_DisplayArg { get; set; }
        public InArgument<Object> CopyName_Item { get; set; }
        public string CopyName_ItemProp { get; set; }

        public CopyFile(): base()
        {
            // No defaults are set, so both names must come from the workflow.
            this.DisplayName = Activity_ResourceText.CopyFile_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call comes first, and each check that follows is keyed by a resource label
            // and the _DisplayArg text.
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.CopyFile_IP_FileName_Label, FileName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.CopyFile_IP_CopyName_Label, CopyName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // Clearing happens before any argument or linked object is added, so state from a
            // previous execution of this instance does not carry over.
            m_dicRunParameters.Clear();
            
            // Get evaluates FileName in this context, and Direction.ToString() gives "In" for an
            // InArgument.
            lstScriptArgument.Add(new ScriptArgument("FileName", this.FileName_ItemProp, typeof(string), this.FileName.Get(context), this.FileName.Direction.ToString(), true));
            AddLinkedOjbect("FileName", this.FileName_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("CopyName", this.CopyName_ItemProp, typeof(string), this.CopyName.Get(context), this.CopyName.Direction.ToString(), true));
            AddLinkedOjbect("CopyName", this.CopyName_Item.Get(context));
            
            // Result is added last and receives the context and the OutArgument itself instead of
            // a value.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // ExecuteDebug receives the list in the order it was built: FileName, CopyName,
            // Result.
            ExecuteDebug(lstScriptArgument);
        }
    }
}
