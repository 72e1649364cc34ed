using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using GVCommon;
using log4net;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that adds a storage resource pool by passing its designer inputs as named
    /// arguments to the shared script runner; the integer script result goes to Result.
    /// </summary>
    public sealed class AddStorageResourcePool : ScriptActivity
    {   	
        public InArgument<string> ResourcePoolName { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string ResourcePoolName_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> ResourcePoolName_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string ResourcePoolName_ItemProp { get; set; }
        /// <summary>
        /// The pool type is chosen in the designer and has no linked-item variant, so the workflow
        /// runtime itself rejects the step when it is unbound.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> ResourcePoolType { get; set; }
        public InArgument<string> PathList { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string PathList_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> PathList_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string PathList_ItemProp { get; set; }
        public InArgument<string> ParentName { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string ParentName_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> ParentName_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string ParentName_ItemProp { get; set; }

        public AddStorageResourcePool() : base()
        {
            DisplayName = Activity_ResourceText.AddStorageResourcePool_DisplayName;
        }

        /// <summary>
        /// Name, path list and parent name are checked through their display strings, since each
        /// can be bound either directly or through a linked item.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata) { 
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.AddStorageResourcePool_IP_ResourcePoolName_Label, this.ResourcePoolName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.AddStorageResourcePool_IP_PathList_Label, this.PathList_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.AddStorageResourcePool_IP_ParentName_Label, this.ParentName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            // Run parameters are per-instance state and are cleared first so that values from an
            // earlier execution of this activity do not carry over.
            m_dicRunParameters.Clear();
            lstArguments.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            // The linked item is registered under the same name as its script argument, so the two
            // names must stay identical.
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
            lstArguments.Add(new ScriptArgument("ResourcePoolType", typeof(string), ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));
            lstArguments.Add(new ScriptArgument("PathList", PathList_ItemProp, typeof(string), PathList.Get(context), PathList.Direction.ToString(), true));
            AddLinkedOjbect("PathList", PathList_Item.Get(context));
            lstArguments.Add(new ScriptArgument("ParentName", ParentName_ItemProp, typeof(string), ParentName.Get(context), ParentName.Direction.ToString(), true));
            AddLinkedOjbect("ParentName", ParentName_Item.Get(context));
            // Result is an output argument, so it is passed with the context and the last flag set
            // to false, unlike the inputs.
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstArguments);
        }
    }
}
