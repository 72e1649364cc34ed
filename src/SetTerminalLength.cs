/*
 * Workflow activity that collects a numeric length and a mode string and hands them, with an
 * SSHOutput output slot, to ExecuteDebug inherited from ScriptActivity. CacheMetadata checks at
 * validation time that a length is given. Execute rebuilds the argument list from scratch on each
 * run.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Management.Automation;
using System.Security;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using GVCommon;
using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{
    public sealed class SetTerminalLength : ScriptActivity
    {
        /// <summary>
        /// Length is a double and forms one input group with Length_DisplayArg, Length_Item and
        /// Length_ItemProp; Execute passes the last two alongside the value.
        /// </summary>
        public InArgument<double> Length { get; set; }
        public String Length_DisplayArg { get; set; }
        public InArgument<Object> Length_Item { get; set; }
        public String Length_ItemProp { get; set; }
        [RequiredArgument]
        public InArgument<String> SetTermLenorPagerLen { get; set; }
        /// <summary>
        /// Output only: Execute passes the context and this OutArgument object, not a value read
        /// now.
        /// </summary>
        public OutArgument<String> SSHOutput { get; set; }

        public SetTerminalLength()
        {
            DisplayName = Activity_ResourceText.SetTerminalLength_DisplayName;
            // Assigning a string converts implicitly to an InArgument<String> wrapping a literal,
            // so the required argument is already bound on a new activity.
            SetTermLenorPagerLen = "Terminal";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredNumber(metadata, Activity_ResourceText.SetTerminalLength_IP_Length_Label, Length_DisplayArg, Length);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParams = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // Direction.ToString() of an InArgument yields "In".
            scriptParams.Add(new ScriptArgument("Length", Length_ItemProp, typeof(Double), Length.Get(context), Length.Direction.ToString(), true));
            AddLinkedOjbect("Length", Length_Item.Get(context));
            scriptParams.Add(new ScriptArgument("SetTermLenorPagerLen", typeof(String), SetTermLenorPagerLen.Get(context), SetTermLenorPagerLen.Direction.ToString(), true));
            scriptParams.Add(new ScriptArgument("SSHOutput", typeof(String), context, SSHOutput));
            ExecuteDebug(scriptParams);
        }
    }
}
