/*
 * Workflow activity that passes a mode string and a numeric length to ExecuteDebug and collects a
 * TelnetOutput string and an int Result. The mode defaults to "Pager" and is required, and the
 * length is checked at validation time through ValidateRequiredNumber, which receives both its
 * display text and the argument.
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

    #region Telnet Set Terminal Length
    public sealed class TelnetSetTerminalLength : ScriptActivity
    {
        /// <summary>
        /// Length is a double, so a whole-number length such as 24 is passed as 24.0.
        /// </summary>
        public InArgument<double> Length { get; set; }
        public String Length_DisplayArg { get; set; }
        public InArgument<Object> Length_Item { get; set; }
        public String Length_ItemProp { get; set; }      
        [RequiredArgument]
        public InArgument<String> SetTermLenorPagerLen { get; set; }
        public OutArgument<String> TelnetOutput { get; set; }

        public TelnetSetTerminalLength()
        {
            DisplayName = Activity_ResourceText.TelnetSetTerminalLength_DisplayName;
            // Binds "Pager" as a literal so the required argument is satisfied on a new activity.
            SetTermLenorPagerLen = "Pager";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            #region Argument Value Cache
            ValidateRequiredNumber(metadata, Activity_ResourceText.TelnetSetTerminalLength_IP_Length_Label, Length_DisplayArg, Length);
            #endregion
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParams = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // The mode entry has no linked item, so it uses the shorter constructor and no
            // AddLinkedOjbect call follows it.
            scriptParams.Add(new ScriptArgument("SetTermLenorPagerLen", typeof(String), SetTermLenorPagerLen.Get(context), SetTermLenorPagerLen.Direction.ToString(), true));
            scriptParams.Add(new ScriptArgument("Length", Length_ItemProp, typeof(double), Length.Get(context), Length.Direction.ToString(), true));
            AddLinkedOjbect("Length", Length_Item.Get(context));
            scriptParams.Add(new ScriptArgument("TelnetOutput", typeof(String), context, TelnetOutput));
            scriptParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
           
            ExecuteDebug(scriptParams);
        }
    }
    #endregion

}
