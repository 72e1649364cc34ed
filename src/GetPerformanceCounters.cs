/*
 * Workflow activity that gathers its one input, Filter, and its CounterList output into a list of
 * script arguments and hands them to ExecuteDebug from the ScriptActivity base. The Filter value
 * goes in with its item property name, and the object bound to Filter_Item is registered
 * separately under the same name, so the two are matched by that name.
 */
using System.Activities;
using System.Collections.Generic;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Validation;
using System.ComponentModel;
using System.Collections;
using GVCommon;
using System.Management.Automation.Runspaces;
using log4net;

namespace PolicyExecutor
{
    public sealed class GetPerformanceCounters : ScriptActivity
    {
        public GetPerformanceCounters()
            : base()
        {
            DisplayName = Activity_ResourceText.GetPerformanceCounters_DisplayName;
        }

        public string Filter_DisplayArg
        {
            get;
            set;
        }

        public InArgument<string> Filter
        {
            get;
            set;
        }

        public string Filter_ItemProp
        {
            get;
            set;
        }
        public InArgument<object> Filter_Item
        {
            get;
            set;
        }


        //OUTPUT 
        public OutArgument<System.Collections.Generic.IEnumerable<dynamic>> CounterList
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

         protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listArguments = new List<ScriptArgument>();

            // The inherited run-parameter dictionary is emptied before this run registers any
            // linked object, so entries from an earlier execution of the same instance do not
            // remain.
            m_dicRunParameters.Clear();


            //INPUT 
            listArguments.Add(new ScriptArgument("Filter", Filter_ItemProp, typeof(string), Filter.Get(context), Filter.Direction.ToString(), true));
            AddLinkedOjbect("Filter", Filter_Item.Get(context));

            //OUTPUT 	        
            listArguments.Add(new ScriptArgument("CounterList", typeof(System.Collections.Generic.IEnumerable<dynamic>), context, CounterList, false));
            // Result is an inherited out-argument, listed after CounterList and typed as int.
            listArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listArguments);

        }
    }
}
