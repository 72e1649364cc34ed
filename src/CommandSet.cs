/*
 * Workflow activity that carries one semicolon-delimited command string, plus the SSHOutput and
 * Result outputs, into the inherited ExecuteDebug call. CacheMetadata validates the argument's
 * literal value at design time, while Execute evaluates it against the running context and links
 * the object bound to SSHCommandSet_Item under the same name.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class CommandSet : ScriptActivity
    {
        [Description("Semicolon-delimited set of commands to be run")]
        public InArgument<string> SSHCommandSet { get; set; }
        public string SSHCommandSet_DisplayArg { get; set; }
        public InArgument<object> SSHCommandSet_Item { get; set; }
        public string SSHCommandSet_ItemProp { get; set; }
        
        public OutArgument<string> SSHOutput { get; set; }

        public CommandSet()
        {
            DisplayName = GVCommon.Activity_ResourceText.CommandSet_DisplayName;

        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            string sSSHCommandSetVal = String.Empty;
            // Only a literal binding yields text here: any other expression, such as a variable
            // reference, leaves sSSHCommandSetVal empty, and a null SSHCommandSet fails the is
            // test, so Expression is never read.
            if (SSHCommandSet is InArgument<string>)
            {
                System.Activities.Activity<string> expCommand1 = (SSHCommandSet).Expression;
                var litArg = expCommand1 as System.Activities.Expressions.Literal<string>;
                if (litArg != null)
                {
                    sSSHCommandSetVal = litArg.Value;
                }
            }
            ValidateRequiredString(metadata, "SSH Command Set", sSSHCommandSetVal);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Input form of ScriptArgument: it takes the evaluated value, the item property name
            // and the direction text, unlike the output form below, which takes the context and
            // the OutArgument itself.
            scriptArguments.Add(new ScriptArgument("SSHCommandSet", SSHCommandSet_ItemProp, typeof(string), SSHCommandSet.Get(context), SSHCommandSet.Direction.ToString(), true));
            AddLinkedOjbect("SSHCommandSet", SSHCommandSet_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("SSHOutput", typeof(string), context, SSHOutput, false));
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
