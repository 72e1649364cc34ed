/*
 * Defines a workflow activity that hands a resource pool name and type to the script runner of its
 * ScriptActivity base. At design time CacheMetadata checks the pool name's display text. At run
 * time Execute clears the base class's run parameters, builds the ordered argument list, links the
 * designer item and passes the list to ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using GVCommon;
using log4net;

namespace PolicyExecutor
{
    public sealed class DisableResourcePoolMetering : ScriptActivity
    {   	
        public InArgument<string> ResourcePoolName { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string ResourcePoolName_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> ResourcePoolName_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string ResourcePoolName_ItemProp { get; set; }
        /// <summary>
        /// The workflow runtime itself enforces this binding, so CacheMetadata adds no check for
        /// the pool type. Having no designer item, it is never passed to AddLinkedOjbect.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> ResourcePoolType { get; set; }

        public DisableResourcePoolMetering() : base()
        {
            DisplayName = Activity_ResourceText.DisableResourcePoolMetering_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) { 
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.DisableResourcePoolMetering_IP_ResourcePoolName_Label, this.ResourcePoolName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            // Cleared first so this run starts without parameters left from an earlier execution
            // of the same instance.
            m_dicRunParameters.Clear();
            lstArguments.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
            lstArguments.Add(new ScriptArgument("ResourcePoolType", typeof(string), ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));
            // Result goes last, with the context and a false final flag, unlike the true flag on
            // every input.
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstArguments);
        }
    }
}
