/*
 * Defines a workflow activity that takes one computer name, requires its typed text at validation,
 * and at run time passes it, with its linked item and an integer Result slot, to the inherited
 * ExecuteDebug. Execute clears the shared run-parameter dictionary before it builds the list.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Expressions;
using ZetaLongPaths;


namespace PolicyExecutor
{
    /// <summary>
    /// maintenance activity to clear event logs
    /// </summary>
    public sealed class ClearEventLogs : ScriptActivity
    {
        public ClearEventLogs() : base()
        {
            DisplayName = Activity_ResourceText.ClearEventLogs_DisplayName;
        }

        public InArgument<String> ComputerName { get; set; }
        public String ComputerName_DisplayArg { get; set; }
        public InArgument<object> ComputerName_Item { get; set; }
        public string ComputerName_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The label is the literal "ComputerName", and the check reads the typed text rather
            // than the bound argument.
            ValidateRequiredString(metadata, "ComputerName", ComputerName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            // ComputerName goes first, and its linked item is stored under the same key. Result
            // follows, bound through the context overload.
            lstScriptArgs.Add(new ScriptArgument("ComputerName", ComputerName_ItemProp, typeof(String), ComputerName.Get(context), ComputerName.Direction.ToString(), true));
            AddLinkedOjbect("ComputerName", ComputerName_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }

    }
}
