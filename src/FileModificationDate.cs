/*
 * Reads a file's last modification date by delegating to a script. CacheMetadata checks that the
 * FileName display text was set, and Execute builds arguments for FileName and its linked item,
 * then the Date and Result outputs, and runs them through ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    public sealed class FileModificationDate : ScriptActivity
    {
        public FileModificationDate()
        {
            this.DisplayName = Activity_ResourceText.FileModificationDate_DisplayName;
        }

        public InArgument<string> FileName
        {
            get;
            set;
        }

        public string FileName_DisplayArg { get; set; }

        public InArgument<object> FileName_Item { get; set; }

        public string FileName_ItemProp { get; set; }

        public OutArgument<DateTime> Date
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.FileModificationDate_IP_FileName_Label, FileName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            // Clearing first means each Execute on this instance starts with empty run parameters.
            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("FileName", FileName_ItemProp, typeof(String), FileName.Get(context), FileName.Direction.ToString(), true));
            AddLinkedOjbect("FileName", FileName_Item.Get(context));
            // The output is registered with the context and its OutArgument object, typed DateTime
            // to match Date, not with a computed value.
            arguments.Add(new ScriptArgument("Date", typeof(DateTime), context, Date));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(arguments);
        }
    }
}
