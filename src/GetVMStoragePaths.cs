/*
 * Defines a workflow activity that takes a resource pool name and type and returns a collection of
 * storage paths with their count. The pool name uses the four-part input pattern of display text,
 * linked item and item property. ResourcePoolType is a plain [RequiredArgument] input with no
 * linked item. CacheMetadata requires the pool name's display text, while workflow validation
 * itself reports an unbound ResourcePoolType. Execute adds the inputs, then the two outputs and
 * Result, and hands the list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Presentation;

namespace PolicyExecutor
{
    public sealed class GetVMStoragePaths : ScriptActivity
    {

        public InArgument<string> ResourcePoolName { get; set; }
        public string ResourcePoolName_DisplayArg { get; set; }
        public InArgument<object> ResourcePoolName_Item { get; set; }
        public string ResourcePoolName_ItemProp { get; set; }


        //Input Properties
	    //ResourcePoolType
        [RequiredArgument]
        public InArgument<string> ResourcePoolType { get; set; }

        

        //Output Properties
    
        
	    //StoragePaths
        public OutArgument<IEnumerable<Object>> StoragePaths { get; set; }
        
        
	    //StoragePathCount
        public OutArgument<int> StoragePathCount { get; set; }
        
        



        public GetVMStoragePaths() :base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetVMStoragePaths_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString   (metadata, Activity_ResourceText.GetVMStoragePaths_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // ResourcePoolName passes its ItemProp and linked item; ResourcePoolType, added next,
            // uses the form without an ItemProp value and has no AddLinkedOjbect call.
            scriptArguments.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
          
              
              //ResourcePoolType
              scriptArguments.Add(new ScriptArgument("ResourcePoolType", typeof(string), ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));
              
              
              
              //StoragePaths
              scriptArguments.Add(new ScriptArgument("StoragePaths", typeof(IEnumerable<Object>), context, StoragePaths, false));
              
              //StoragePathCount
              scriptArguments.Add(new ScriptArgument("StoragePathCount", typeof(int), context, StoragePathCount, false));
              
              

            // Result is appended after StoragePaths and StoragePathCount, last in the list.
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(scriptArguments);
        }
    }
}
