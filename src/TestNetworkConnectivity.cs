/*
 * Runs a script activity that takes a target named To and binds a result code and a status output.
 * CacheMetadata adds a required-string check for To. Execute empties the run parameters, adds To
 * with its linked object, adds Result and Status as Arg-based outputs, and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class TestNetworkConnectivity : PolicyExecutor.ScriptActivity
    {
        
        public TestNetworkConnectivity()
       {
               this.DisplayName = GVCommon.Activity_ResourceText.TestNetworkConnectivity_DisplayName;
        }
       
       protected override void CacheMetadata(NativeActivityMetadata metadata)
       {
           base.CacheMetadata(metadata);

         ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.TestNetworkConnectivity_IP_To_Label, To_DisplayArg);
                        }
        protected override void Execute(NativeActivityContext context)
       {
            List<ScriptArgument> alSA = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
        // To is declared as a string and is described to the script as string.
        alSA.Add(new ScriptArgument("To", To_ItemProp, typeof(string), To.Get(context), To.Direction.ToString(),true));
    // The linked object is read from To_Item and recorded under the argument's own name.
    AddLinkedOjbect("To", To_Item.Get(context));
        alSA.Add(new ScriptArgument("Result",  typeof(Int32), context, Result, false));
        // Result and Status are Out arguments, so each gets a ResultFormatterDynamic; SetResult
        // converts each returned value according to the declared type of its Argument.
        alSA.Add(new ScriptArgument("Status", typeof(Int32), context, Status, false));
        ExecuteDebug(alSA);
       
       }

       public InArgument<string> To { get; set; }
        public string To_DisplayArg { get; set; }
        public InArgument<object> To_Item { get; set; }
        public string To_ItemProp { get; set; }

        /// <summary>
        /// Because this is an OutArgument&lt;string&gt;, SetResult stores its value through
        /// Convert.ToString, so a numeric status arrives as text.
        /// </summary>
        public OutArgument<string> Status { get; set; }

    }

}
