/*
 * Workflow activity that sends a file name and an overwrite flag, each with a linked object, plus
 * the Result output to ExecuteDebug as a ScriptArgument list. Only the file name is checked for
 * display text in CacheMetadata. Overwrite defaults to false and may be left unset in the
 * designer. Execute clears the shared dictionary, then adds the arguments in a fixed order.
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
    public sealed class CreateFile : ScriptActivity
    {
        public InArgument<string> FileName { get; set; }
        public string FileName_DisplayArg { get; set; }
        public InArgument<Object> FileName_Item { get; set; }
        public string FileName_ItemProp { get; set; }

        /// <summary>
        /// Overwrite keeps the full four-property shape, but CacheMetadata never checks its display
        /// text.
        /// </summary>
        public InArgument<bool> Overwrite { get; set; }
        public string Overwrite_DisplayArg { get; set; }
        public InArgument<Object> Overwrite_Item { get; set; }
        public string Overwrite_ItemProp { get; set; }
        
        public CreateFile(): base()
        {
            this.DisplayName = Activity_ResourceText.CreateFile_DisplayName;
            // The bool is converted to a literal InArgument, so without a binding Overwrite is
            // false.
            Overwrite = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only FileName is checked, and the check uses its display text.
            ValidateRequiredString(metadata, Activity_ResourceText.CreateFile_IP_FileName_Label, FileName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // The dictionary lives on the activity instance, so it is cleared first and earlier
            // runs leave nothing behind.
            m_dicRunParameters.Clear();
            
            lstScriptArgument.Add(new ScriptArgument("FileName", this.FileName_ItemProp, typeof(string), this.FileName.Get(context), this.FileName.Direction.ToString(), true));
            AddLinkedOjbect("FileName", this.FileName_Item.Get(context));

            // Overwrite is passed with typeof(bool), and its last flag is false, whereas
            // FileName's is true.
            lstScriptArgument.Add(new ScriptArgument("Overwrite", this.Overwrite_ItemProp, typeof(bool), this.Overwrite.Get(context), this.Overwrite.Direction.ToString(), false));
            AddLinkedOjbect("Overwrite", this.Overwrite_Item.Get(context));
            
            // Result is given the context and the OutArgument itself, unlike the inputs, whose
            // values are read through Get.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(lstScriptArgument);
        }
    }
}
