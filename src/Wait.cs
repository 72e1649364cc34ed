/*
 * Defines a workflow activity that takes a wait time as a double and passes it, with its linked
 * item and an integer Result slot, to the inherited ExecuteDebug. Validation requires typed text
 * and adds a second check tying that text to a bound WaitTime argument.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class Wait : ScriptActivity
    {
        public InArgument<double> WaitTime { get; set; }
        public string WaitTime_DisplayArg { get; set; }
        public InArgument<object> WaitTime_Item { get; set; }
        public string WaitTime_ItemProp { get; set; }

        public Wait() : base()
        {
            DisplayName = Activity_ResourceText.Wait_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // This check reads only the typed text, not the bound WaitTime.
            ValidateRequiredString(metadata, Activity_ResourceText.Wait_IP_WaitTime_Label, WaitTime_DisplayArg);

            // An extra error carrying the enter-a-number message is added when the typed text is
            // non-blank but no WaitTime argument is bound. For example, text "5" with WaitTime
            // null triggers it, while blank or all-space text skips it and is left to the check
            // above.
            if (WaitTime == null && !string.IsNullOrEmpty(WaitTime_DisplayArg) && !string.IsNullOrWhiteSpace(WaitTime_DisplayArg))
                metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_Wait_EnterNumber));
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();


            // The value goes in with type double, and its linked item is stored under the same
            // "WaitTime" key.
            lstScriptArgs.Add(new ScriptArgument("WaitTime", WaitTime_ItemProp, typeof(double), WaitTime.Get(context), WaitTime.Direction.ToString(), true));
            AddLinkedOjbect("WaitTime", WaitTime_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }
}
