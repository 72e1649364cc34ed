/*
 * Declares an activity that takes one input and has three typed outputs. The Computer value is
 * registered as an input script argument and its item object is linked under the same key. A list,
 * a string, a double and Result are then added before ExecuteDebug. Unlike the output-only
 * activities, it checks at metadata time that Computer is supplied.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ListPSSnapIns : ScriptActivity
    {
        public ListPSSnapIns()
        {
            DisplayName = Activity_ResourceText.ListPSSnapIns_DisplayName;
        }

        #region Properties
        public InArgument<string> Computer { get; set; }
        /// <summary>
        /// Passed to ValidateRequiredString as the display text for the Computer input.
        /// </summary>
        public string Computer_DisplayArg { get; set; }
        public InArgument<Object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }


        public OutArgument<IEnumerable<object>> PSSnapInList { get; set; }

        public OutArgument<string> ModuleList { get; set; }

        public OutArgument<double> Capabilities { get; set; }

        #endregion
        
                

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {

            base.CacheMetadata(metadata);

            // Validate any properties that are "required" here
            ValidateRequiredString(metadata, @"Computer", Computer_DisplayArg);


        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> ScriptArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();


            // Uses a different constructor from the outputs: it passes the evaluated value, the
            // ItemProp string and the direction text, which is "In" for an InArgument, with true
            // where the outputs pass false.
            ScriptArguments.Add(new ScriptArgument(@"Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            // The item object is registered separately under the same Computer key used above.
            AddLinkedOjbect(@"Computer", Computer_Item.Get(context));

            ScriptArguments.Add(new ScriptArgument(@"PSSnapInList", typeof(IEnumerable<object>), context, PSSnapInList, false));
            ScriptArguments.Add(new ScriptArgument(@"ModuleList", typeof(string), context, ModuleList, false));

            // Capabilities is the only double output; its value type is passed explicitly, like
            // the others.
            ScriptArguments.Add(new ScriptArgument(@"Capabilities", typeof(double), context, Capabilities, false));
            ScriptArguments.Add(new ScriptArgument(@"Result", typeof(int), context, Result, false));
                        


            ExecuteDebug(ScriptArguments);

        }
    }
}
