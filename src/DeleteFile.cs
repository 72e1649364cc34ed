/*
 * Workflow activity that sends a file name, a recurse flag and the base class's AssemblyName to
 * ExecuteDebug as a ScriptArgument list, with Result as the output. Only the file name is checked
 * for display text. Recurse defaults to false, unlike the folder activities. Execute clears the
 * shared dictionary and then builds the list in order: FileName, Recurse, AssemblyName, Result.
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
    public sealed class DeleteFile : ScriptActivity
    {
        public InArgument<string> FileName { get; set; }
        public string FileName_DisplayArg { get; set; }
        public InArgument<Object> FileName_Item { get; set; }
        public string FileName_ItemProp { get; set; }

        /// <summary>
        /// Recurse carries a linked object but no display text or ItemProp.
        /// </summary>
        public InArgument<bool> Recurse { get; set; }
        public InArgument<Object> Recurse_Item { get; set; }
        
        public DeleteFile(): base()
        {
            this.DisplayName = Activity_ResourceText.DeleteFile_DisplayName;
            // Converted to a literal InArgument, so by default the recurse flag is off.
            Recurse = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Recurse is not validated, because it always has a default.
            ValidateRequiredString(metadata, Activity_ResourceText.DeleteFile_IP_FileName_Label, FileName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // Emptied first so that linked objects from an earlier execution of this instance are
            // not kept.
            m_dicRunParameters.Clear();
            
            lstScriptArgument.Add(new ScriptArgument("FileName", this.FileName_ItemProp, typeof(string), this.FileName.Get(context), this.FileName.Direction.ToString(), true));
            AddLinkedOjbect("FileName", this.FileName_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("Recurse", typeof(string), this.Recurse.Get(context), this.Recurse.Direction.ToString(), true));
            // Recurse gets a linked object even though its value uses the overload without
            // ItemProp.
            AddLinkedOjbect("Recurse", this.Recurse_Item.Get(context));

            // AssemblyName comes from the base class and is added after Recurse, not before it as
            // in CreateZipFile.
            lstScriptArgument.Add(new ScriptArgument("AssemblyName", typeof(string), this.AssemblyName.Get(context), this.AssemblyName.Direction.ToString(),
                true, false));
            
            // Result is the last entry and is passed with the context instead of a read value.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(lstScriptArgument);
        }
    }
}
