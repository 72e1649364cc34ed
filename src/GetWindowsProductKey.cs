/*
 * Binds one string output to a script argument and gives it a string formatter, then runs
 * ExecuteDebug with that output and Result.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class GetWindowsProductKey : ScriptActivity
    {
        public OutArgument<string> ProductKey { get; set; }

        public GetWindowsProductKey()
        {
            DisplayName = Activity_ResourceText.GetWindowsProductKey_DisplayName;
        }


        /// <summary>
        /// Adds nothing to the base metadata, since this activity has no required inputs to
        /// validate.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {

            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> ScriptArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();


            // The property is ProductKey, but the script-side name and the formatter key are both
            // WindowsProductKey, in Attribute mode.
            ScriptArguments.Add(new ScriptArgument(@"WindowsProductKey", typeof(string), context, ProductKey, false,
                                new ResultFormatterString("WindowsProductKey", ResultFormatterString.StringResultType.Attribute)));
            ScriptArguments.Add(new ScriptArgument(@"Result", typeof(int), context, Result, false));


            ExecuteDebug(ScriptArguments);
        }
    }   
}
