/*
 * Runs a script activity that takes a computer name and binds the script's adapter list and result
 * code to output arguments. The constructor sets the designer label. Execute empties the run
 * parameters, adds the Computer input with its linked object, adds the two Arg-based outputs, and
 * passes the list to ExecuteDebug. No CacheMetadata override is present, so only the base class
 * metadata checks apply.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class NetworkAdapterInformation : PolicyExecutor.ScriptActivity
    {
        
        public NetworkAdapterInformation()
       {
               this.DisplayName = GVCommon.Activity_ResourceText.NetworkAdapterInformation_DisplayName;
        }
        
       protected override void Execute(NativeActivityContext context)
       {
            List<ScriptArgument> alSA = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
        // The _ItemProp string becomes the input's LinkedPropertyName, and AddLinkedOjbect records
        // the object bound to Computer_Item under the same name.
        alSA.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(),true));
    AddLinkedOjbect("Computer", Computer_Item.Get(context));
        // Because this output is IEnumerable<object>, SetResult turns a single returned object
        // into a one-element array and a Hashtable into an array of its values.
        alSA.Add(new ScriptArgument("NetworkAdapters", typeof(IEnumerable<object>), context, NetworkAdapters, false));
        alSA.Add(new ScriptArgument("Result",  typeof(Int32), context, Result, false));
        ExecuteDebug(alSA);
       
       }

       public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> NetworkAdapters { get; set; }

    }

}
