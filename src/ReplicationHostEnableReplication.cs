/*
 * Collects a default replication path and a nullable yes/no choice, and passes them with an Int32
 * Result output to the inherited ExecuteDebug. Only the path is checked through its display text
 * in CacheMetadata; the choice is never validated.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationHostEnableReplication : ScriptActivity
    {

        #region properties
		
		
		public InArgument<string> DefaultReplicationLocalPath { get; set; }
		public string DefaultReplicationLocalPath_DisplayArg { get; set; }
		
		
		public InArgument<object> DefaultReplicationLocalPath_Item { get; set; }
		/// <summary>
		/// Execute reads this value and registers it with AddLinkedOjbect under
		/// "DefaultReplicationLocalPath", the same key as the path's ScriptArgument.
		/// </summary>
		public string DefaultReplicationLocalPath_ItemProp { get; set; }
		
		
		/// <summary>
		/// Boolean? with no display text and no check, so it may be unset or evaluate to null.
		/// Execute declares typeof(bool?), so the type passed on admits null as well as true and
		/// false.
		/// </summary>
		public InArgument<Boolean?> AllowReplicationFromAnyServer { get; set; }
		#endregion


        #region constructor

        public ReplicationHostEnableReplication()
        {
            this.DisplayName = Activity_ResourceText.ReplicationHostEnableReplication_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationHostEnableReplication_IP_DefaultReplicationLocalPath_Label, DefaultReplicationLocalPath_DisplayArg);
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
			
            argumentList.Add(new ScriptArgument("DefaultReplicationLocalPath", this.DefaultReplicationLocalPath_ItemProp, typeof(string), this.DefaultReplicationLocalPath.Get(context), this.DefaultReplicationLocalPath.Direction.ToString(), true));
            this.AddLinkedOjbect("DefaultReplicationLocalPath", this.DefaultReplicationLocalPath_Item.Get(context));
            
			
            // Passed with the five-argument form, with no item property and no linked object.
            argumentList.Add(new ScriptArgument("AllowReplicationFromAnyServer", typeof(bool?), this.AllowReplicationFromAnyServer.Get(context), this.AllowReplicationFromAnyServer.Direction.ToString(), true));
            
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
