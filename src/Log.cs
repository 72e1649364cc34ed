/*
 * Defines a logging activity that passes its message text, plus any item linked to it, to
 * ExecuteDebug as a list of ScriptArgument entries. CacheMetadata reports an error when the
 * message display text is blank.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Log : ScriptActivity
    {
        public Log()
        {
            this.DisplayName = Activity_ResourceText.Log_DisplayName;
        }

        public InArgument<string> Message { get; set; }
        public String Message_DisplayArg { get; set; }
        public InArgument<Object> Message_Item { get; set; }
        public String Message_ItemProp { get; set; }

        public OutArgument<String> LogMessage { get; set; }

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, Activity_ResourceText.Log_IP_Message_Label,
				this.Message_DisplayArg);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments =
                new List<ScriptArgument>();

            // Clearing first means only the Message item linked below is present for this run.
            m_dicRunParameters.Clear();
            String message = this.Message.Get(context);
            arguments.Add(new ScriptArgument("Message", this.Message_ItemProp, typeof(String), message,
                this.Message.Direction.ToString(), true));
            this.AddLinkedOjbect("Message", this.Message_Item.Get(context));
            // LogMessage and Result are given as the context plus the out argument itself, instead
            // of as a current value.
            arguments.Add(new ScriptArgument("LogMessage", typeof(String), context, this.LogMessage,
                false));
            arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result,
                false));

            this.ExecuteDebug(arguments);
        }
	}
}
