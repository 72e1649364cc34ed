/*
 * Reads a file's creation date through a script call. CacheMetadata requires the FileName display
 * string, and Execute sends FileName with its linked item, plus the Date and Result outputs, to
 * ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    public sealed class FileCreationDate : ScriptActivity
    {
        public FileCreationDate()
        {
            this.DisplayName = Activity_ResourceText.FileCreationDate_DisplayName;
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
            // Validation looks at FileName_DisplayArg, not FileName, because it runs when metadata
            // is cached, before any context holds a runtime value.
            ValidateRequiredString(metadata, Activity_ResourceText.FileCreationDate_IP_FileName_Label, FileName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("FileName", FileName_ItemProp, typeof(String), FileName.Get(context), FileName.Direction.ToString(), true));
            AddLinkedOjbect("FileName", FileName_Item.Get(context));
            // Date is registered as DateTime, matching its OutArgument<DateTime>, and carries the
            // context and argument object rather than a value.
            arguments.Add(new ScriptArgument("Date", typeof(DateTime), context, Date));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(arguments);
        }
    }
}
