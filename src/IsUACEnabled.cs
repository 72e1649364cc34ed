/*
 * Exposes one string output and registers it with a string formatter alongside Result, then passes
 * both to ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
using Microsoft.Win32;

namespace PolicyExecutor
{
    public sealed class IsUACEnabled : ScriptActivity
    {
        public IsUACEnabled()
        {
            DisplayName = Activity_ResourceText.IsUACEnabled_DisplayName;
        }

        public OutArgument<string> IsUACEnabledOut { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> ScriptArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            ScriptArguments.Add(new ScriptArgument(@"Result", typeof(int), context, Result, false));
            // C# forbids a member named like its enclosing type, hence the Out suffix on the
            // property; the script argument and formatter key both omit it. The value is typed
            // string, not bool.
            ScriptArguments.Add(new ScriptArgument(@"IsUACEnabled", typeof(string), context, IsUACEnabledOut, false,
                                new ResultFormatterString("IsUACEnabled", ResultFormatterString.StringResultType.Attribute))); 

            
            ExecuteDebug(ScriptArguments);
        }
    }    
}
