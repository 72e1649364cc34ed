/*
 * Workflow activity that passes a command string and an Expect string, each with its linked item,
 * to ExecuteDebug and collects a TelnetOutput string and an int Result. Validation checks only the
 * command, through its designer display text; Expect is not checked here.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using GVCommon;
using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{

    #region Send Command and Receive Response
    public sealed class TelnetSendCommandandReceiveResponse : ScriptActivity
    {
        /// <summary>
        /// TelnetCommand and Expect each form a four-member group: the argument, designer display
        /// text, a linked item object and an item property name.
        /// </summary>
        public InArgument<String> TelnetCommand { get; set; }
        public String TelnetCommand_DisplayArg { get; set; }
        public InArgument<Object> TelnetCommand_Item { get; set; }
        public String TelnetCommand_ItemProp { get; set; }
        public InArgument<String> Expect { get; set; }
        public String Expect_DisplayArg { get; set; }
        public InArgument<Object> Expect_Item { get; set; }
        public String Expect_ItemProp { get; set; }
        public OutArgument<String> TelnetOutput { get; set; }

        public TelnetSendCommandandReceiveResponse()
        {
            DisplayName = Activity_ResourceText.TelnetSendCommandandReceiveResponse_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            #region Argument Value Cache
            ValidateRequiredString(metadata, Activity_ResourceText.TelnetSendCommandandReceiveResponse_IP_TelnetCommand_Label, TelnetCommand_DisplayArg);
            #endregion
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParams = new List<ScriptArgument>();
            // Clearing the base class's run-parameter dictionary first keeps linked objects from
            // an earlier run of this activity object out of the two AddLinkedOjbect calls below.
            m_dicRunParameters.Clear();
            scriptParams.Add(new ScriptArgument("TelnetCommand", TelnetCommand_ItemProp, typeof(String), TelnetCommand.Get(context), TelnetCommand.Direction.ToString(), true));
            AddLinkedOjbect("TelnetCommand", TelnetCommand_Item.Get(context));
            scriptParams.Add(new ScriptArgument("Expect", Expect_ItemProp, typeof(String), Expect.Get(context), Expect.Direction.ToString(), true));
            AddLinkedOjbect("Expect", Expect_Item.Get(context));
            // Output entries carry the context and the OutArgument object rather than a value.
            scriptParams.Add(new ScriptArgument("TelnetOutput", typeof(String), context, TelnetOutput));
            scriptParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));

            ExecuteDebug(scriptParams);
        }

    }
    #endregion
}
