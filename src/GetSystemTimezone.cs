/*
 * Declares a one-output form of the same pattern: the Timezone string and the inherited integer
 * Result are registered as script arguments and passed to ExecuteDebug.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class GetSystemTimezone : ScriptActivity
    {
        public GetSystemTimezone()
        {
            DisplayName = Activity_ResourceText.GetSystemTimezone_DisplayName;
        }

        
        public OutArgument<string> Timezone { get; set; }


        protected override void Execute(NativeActivityContext context)
        {

            List<ScriptArgument> ScriptArguments = new List<ScriptArgument>();
            // Emptied first so entries from an earlier run of this instance are not mixed with
            // this one.
            m_dicRunParameters.Clear();

            
            ScriptArguments.Add(new ScriptArgument(@"Timezone", typeof(string), context, Timezone, false));
            ScriptArguments.Add(new ScriptArgument(@"Result", typeof(int), context, Result, false));
                        

            ExecuteDebug(ScriptArguments);

        }
    }
}
