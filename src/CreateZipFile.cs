/*
 * Workflow activity that collects a target file name, a set of files, the base class's
 * AssemblyName and a recurse flag into a ScriptArgument list for ExecuteDebug, with Result as the
 * output. CacheMetadata requires display text for both the file name and the files. Execute reads
 * each value in the running context, registers linked objects for FileName, Files and Recurse, and
 * adds Result last.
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
    public sealed class CreateZipFile : ScriptActivity
    {               
        public InArgument<string> FileName { get; set; }
        public string FileName_DisplayArg { get; set; }
        public InArgument<Object> FileName_Item { get; set; }
        public string FileName_ItemProp { get; set; }

        public InArgument<string> Files { get; set; }
        public string Files_DisplayArg { get; set; }
        public InArgument<Object> Files_Item { get; set; }
        public string Files_ItemProp { get; set; }

        /// <summary>
        /// Recurse has a linked object but no display text or ItemProp property.
        /// </summary>
        public InArgument<bool> Recurse { get; set; }
        public InArgument<Object> Recurse_Item { get; set; }
        
        public CreateZipFile(): base()
        {
            this.DisplayName = Activity_ResourceText.CreateZipFile_DisplayName;
            // The literal conversion makes Recurse true by default.
            Recurse = true;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.CreateZipFile_IP_FileName_Label, FileName_DisplayArg);
            // Recurse is not checked, since it has a default.
            ValidateRequiredString(metadata, Activity_ResourceText.CreateZipFile_IP_Files_Label, Files_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // The dictionary is emptied before any of the three AddLinkedOjbect calls below.
            m_dicRunParameters.Clear();
            lstScriptArgument.Add(new ScriptArgument("FileName", this.FileName_ItemProp, typeof(string), this.FileName.Get(context), this.FileName.Direction.ToString(), true));
            AddLinkedOjbect("FileName", this.FileName_Item.Get(context));

            // Files is passed as a single string with typeof(string), just like FileName.
            lstScriptArgument.Add(new ScriptArgument("Files", this.Files_ItemProp, typeof(string), this.Files.Get(context), this.Files.Direction.ToString(), true));
            AddLinkedOjbect("Files", this.Files_Item.Get(context));

            // AssemblyName comes from the base class, has no linked object, and uses an overload
            // with an extra trailing false.
            lstScriptArgument.Add(new ScriptArgument("AssemblyName", typeof(string), this.AssemblyName.Get(context), this.AssemblyName.Direction.ToString(),
                true, false));

            lstScriptArgument.Add(new ScriptArgument("Recurse", typeof(string), this.Recurse.Get(context), this.Recurse.Direction.ToString(), true));
            // Recurse gets a linked object here even though the shorter overload without ItemProp
            // is used for its value.
            AddLinkedOjbect("Recurse", this.Recurse_Item.Get(context));
            
            // Result gets the context and the argument object, not a value read through Get.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(lstScriptArgument);
        }
    }
}
