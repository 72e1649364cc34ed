/*
 * Workflow activity that passes a file path and a computer name to the shared script runner, each
 * with an optional linked item object and property name. CacheMetadata requires both display
 * values, and Execute builds the argument list plus the Result output and runs it through
 * ExecuteDebug.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CompressFile : ScriptActivity
    {
        // Define an activity input argument of type string
        
        public InArgument<string> File { get; set; }
        public string File_DisplayArg { get; set; }
        public InArgument<object> File_Item { get; set; }
        public string File_ItemProp { get; set; }
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public CompressFile()
        {
            DisplayName = Activity_ResourceText.CompressFile_DisplayName;
        }

        /// <summary>
        /// Unlike CompareFile, missing values are reported under localized label texts instead of
        /// fixed argument names.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.CompressFile_IP_File_Label, File_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.CompressFile_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            // Cleared first so the linked objects added below are the only ones for this run.
            m_dicRunParameters.Clear();
            args.Add(new ScriptArgument("File", File_ItemProp, typeof(string), File.Get(context), File.Direction.ToString(), true));
            AddLinkedOjbect("File", File_Item.Get(context));
            args.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            // Result is bound by context and argument so the runner can write the exit value back.
            args.Add(new ScriptArgument("Result", typeof(Int32), context, Result));
            ExecuteDebug(args);
        }
    }
}
