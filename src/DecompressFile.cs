/*
 * Workflow activity that passes a file path and a computer name, each with its linked object, plus
 * the Result output to ExecuteDebug as a list of ScriptArgument entries. CacheMetadata reports
 * missing display text for either input. Execute clears the shared dictionary first, then adds
 * each input under a fixed name, registers the matching linked object, and appends Result.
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
using System.IO;

using GVCommon;

namespace PolicyExecutor
{
    public sealed class DecompressFile : ScriptActivity
    {
        /// <summary>
        /// File is also the name of System.IO.File, which this file imports; inside the class the
        /// property name is the one that applies.
        /// </summary>
        public InArgument<string> File { get; set; }
        public string File_DisplayArg { get; set; }
        public InArgument<Object> File_Item { get; set; }
        public string File_ItemProp { get; set; }

        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<Object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public DecompressFile(): base()
        {
            // No argument defaults are needed, because both inputs are required.
            this.DisplayName = Activity_ResourceText.DecompressFile_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.DecompressFile_IP_File_Label, File_DisplayArg);
            // Both checks inspect the display text after base.CacheMetadata has run.
            ValidateRequiredString(metadata, Activity_ResourceText.DecompressFile_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // Emptied first because it is an instance field and would otherwise keep an earlier
            // run's entries.
            m_dicRunParameters.Clear();
            
            // The name "File" is reused as the key for AddLinkedOjbect on the next line.
            lstScriptArgument.Add(new ScriptArgument("File", this.File_ItemProp, typeof(string), this.File.Get(context), this.File.Direction.ToString(), true));
            AddLinkedOjbect("File", this.File_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", this.Computer_Item.Get(context));

            // Result is passed as the argument object with the context, after both inputs.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(lstScriptArgument);
        }
    }
}
