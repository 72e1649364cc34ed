/*
 * Defines a workflow activity that hands a computer name and a path, each with its linked item, to
 * the inherited ExecuteDebug along with an integer Result slot. Validation requires typed text for
 * both inputs. Execute clears the shared run-parameter dictionary before it builds the argument
 * list.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Expressions;


namespace PolicyExecutor
{
    public sealed class BackupEventLog : ScriptActivity
    {
        public BackupEventLog() : base()
        {
            DisplayName = Activity_ResourceText.BackupEventLog_DisplayName;
        }

        public InArgument<String> Computer { get; set; }
        public String Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public InArgument<String> Path { get; set; }
        public String Path_DisplayArg { get; set; }
        public InArgument<object> Path_Item { get; set; }
        public string Path_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The Computer label is passed as a literal string here, while the Path label comes
            // from Activity_ResourceText.
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.BackupEventLog_IP_Path_Label, Path_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            // Direction.ToString() on an InArgument gives "In". The linked item added next uses
            // the same "Computer" key as this argument.
            lstScriptArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("Path", Path_ItemProp, typeof(String), Path.Get(context), Path.Direction.ToString(), true));
            AddLinkedOjbect("Path", Path_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }

    }
}
