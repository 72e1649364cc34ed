/*
 * Defines a workflow activity that takes a virtual switch name and returns a collection of switch
 * extensions and a row count through output arguments. CacheMetadata requires the switch name's
 * display text. Execute adds the name with its ItemProp and linked item, then the two outputs and
 * Result, and hands the list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Presentation;

namespace PolicyExecutor
{
    public sealed class GetVirtualSwitchExtensions : ScriptActivity
    {

        /// <summary>
        /// Switch name in the four-part input pattern; CacheMetadata checks its _DisplayArg text,
        /// not the runtime value.
        /// </summary>
        public InArgument<string> SwitchName { get; set; }
        public string SwitchName_DisplayArg { get; set; }
        public InArgument<object> SwitchName_Item { get; set; }
        public string SwitchName_ItemProp { get; set; }

        //Output Properties
    
        
	    //SwitchExtensions
        public OutArgument<IEnumerable<Object>> SwitchExtensions { get; set; }
        
        
	    //SwitchExtensionsRowCount
        public OutArgument<int> SwitchExtensionsRowCount { get; set; }
        

        public GetVirtualSwitchExtensions() :base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetVirtualSwitchExtensions_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString   (metadata, Activity_ResourceText.GetVirtualSwitchExtensions_IP_SwitchName_Label, SwitchName_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            scriptArguments.Add(new ScriptArgument("SwitchName", SwitchName_ItemProp, typeof(string), SwitchName.Get(context), SwitchName.Direction.ToString(), true));
            AddLinkedOjbect("SwitchName", SwitchName_Item.Get(context));
          
              
              //SwitchExtensions
              scriptArguments.Add(new ScriptArgument("SwitchExtensions", typeof(IEnumerable<Object>), context, SwitchExtensions, false));
              
              //SwitchExtensionsRowCount
              scriptArguments.Add(new ScriptArgument("SwitchExtensionsRowCount", typeof(int), context, SwitchExtensionsRowCount, false));
              
              

            // SwitchExtensionsRowCount is a separate int output and is not counted here from the
            // collection; Result is still the final entry.
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(scriptArguments);
        }
    }
}
