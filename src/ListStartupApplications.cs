/*
 * Collects one list-valued output and Result, then passes them to ExecuteDebug. The list argument
 * is given a dictionary formatter.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ListStartupApplications : ScriptActivity
    {
        public ListStartupApplications()
        {
            DisplayName = Activity_ResourceText.ListStartupApplications_DisplayName;
        }
        
        public OutArgument<IEnumerable<object>> Startup { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> ScriptArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();


            // Here Result is added before the data output, the reverse of most sibling activities.
            ScriptArguments.Add(new ScriptArgument(@"Result", typeof(int), context, Result, false));
            // The formatter gets three keys, User, Path and Name, plus the label "object", which
            // matches the output's IEnumerable<object> element type.
            ScriptArguments.Add(new ScriptArgument(@"Startup", typeof(IEnumerable<object>), context, Startup, false,
                                new ResultsFormatterDic(new String[] { "User", "Path", "Name" }, "object"))); 

            
            ExecuteDebug(ScriptArguments);
        }
    }    
}
