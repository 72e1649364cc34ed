/*
 * Collects a resource pool name and a resource pool type and passes them with an Int32 Result
 * output to the inherited ExecuteDebug. Only the name is checked through its display text in
 * CacheMetadata; the type relies on the RequiredArgument attribute.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class RemoveResourcePool : ScriptActivity
    {

        #region properties
		
		
		public InArgument<string> ResourcePoolName { get; set; }
		public string ResourcePoolName_DisplayArg { get; set; }
		
		
		/// <summary>
		/// Registered with AddLinkedOjbect under "ResourcePoolName", the same key as the name's
		/// ScriptArgument, which also carries ResourcePoolName_ItemProp.
		/// </summary>
		public InArgument<object> ResourcePoolName_Item { get; set; }
		public string ResourcePoolName_ItemProp { get; set; }
		
		
		[RequiredArgument]
		public InArgument<string> ResourcePoolType { get; set; }
		
		#endregion


        #region constructor

        public RemoveResourcePool()
        {
            this.DisplayName = Activity_ResourceText.RemoveResourcePool_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // Only the name has a display-text check, because the type is already covered by the
            // RequiredArgument attribute on its property.
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveResourcePool_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
			
            argumentList.Add(new ScriptArgument("ResourcePoolName", this.ResourcePoolName_ItemProp, typeof(string), this.ResourcePoolName.Get(context), this.ResourcePoolName.Direction.ToString(), true));
            this.AddLinkedOjbect("ResourcePoolName", this.ResourcePoolName_Item.Get(context));
            
			
            // The type goes in as a plain string argument, with no item property and no linked
            // object.
            argumentList.Add(new ScriptArgument("ResourcePoolType", typeof(string), this.ResourcePoolType.Get(context), this.ResourcePoolType.Direction.ToString(), true));
            
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
