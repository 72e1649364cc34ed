/*
 * Workflow activity that sends one SSH command and an expected output string to ExecuteDebug and
 * receives SSHOutput back. CacheMetadata requires only the command's display text, so the expect
 * string may be left unset. Unlike the other activities here, no Result entry is added to the
 * list.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class SendCommandsandReceiveResponse : ScriptActivity
    {
        [Description("The command to send")]
        public InArgument<string> SSHCommand { get; set; }
        public string SSHCommand_DisplayArg { get; set; }
        public InArgument<object> SSHCommand_Item { get; set; }
        public string SSHCommand_ItemProp { get; set; }

        [Description("The string to expect")]
        public InArgument<string> SSHOutputExpect { get; set; }
        /// <summary>
        /// Not checked at design time; whatever it evaluates to goes into the list unchanged.
        /// </summary>
        public string SSHOutputExpect_DisplayArg { get; set; }
        public InArgument<object> SSHOutputExpect_Item { get; set; }
        public string SSHOutputExpect_ItemProp { get; set; }
        
        public OutArgument<string> SSHOutput { get; set; }

        public SendCommandsandReceiveResponse()
        {
            DisplayName = GVCommon.Activity_ResourceText.SendCommandsandReceiveResponse_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SendCommandsandReceiveResponse_IP_SSHCommand_Label, SSHCommand_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // The command entry and its linked _Item object share the key SSHCommand; the expect
            // string follows with the key SSHOutputExpect.
            scriptArguments.Add(new ScriptArgument("SSHCommand", SSHCommand_ItemProp, typeof(string), SSHCommand.Get(context), SSHCommand.Direction.ToString(), true));
            AddLinkedOjbect("SSHCommand", SSHCommand_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("SSHOutputExpect", SSHOutputExpect_ItemProp, typeof(string), SSHOutputExpect.Get(context), SSHOutputExpect.Direction.ToString(), true));
            AddLinkedOjbect("SSHOutputExpect", SSHOutputExpect_Item.Get(context));

            // SSHOutput is the only output entry, and the list ends here.
            scriptArguments.Add(new ScriptArgument("SSHOutput", typeof(string), context, SSHOutput, false));

            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
