/*
 * Collects a primary server, a replica storage location and a trust group name, and passes them
 * with an Int32 Result output to the inherited ExecuteDebug. Each input comes as four parts: a
 * runtime InArgument, a _DisplayArg string used only for validation, and an _Item/_ItemProp pair
 * for a linked object. CacheMetadata requires display text for all three inputs, and Execute reads
 * them in the same order.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationAuthorityEntryAddition : ScriptActivity
    {

        #region properties
		
		
		public InArgument<string> PrimaryServer { get; set; }
		public string PrimaryServer_DisplayArg { get; set; }
		
		
		/// <summary>
		/// Read in Execute and handed to AddLinkedOjbect under "PrimaryServer". The _ItemProp
		/// string travels inside the matching ScriptArgument instead.
		/// </summary>
		public InArgument<object> PrimaryServer_Item { get; set; }
		public string PrimaryServer_ItemProp { get; set; }
		
		
		public InArgument<string> ReplicaStorageLocation { get; set; }
		public string ReplicaStorageLocation_DisplayArg { get; set; }
		
		
		public InArgument<object> ReplicaStorageLocation_Item { get; set; }
		public string ReplicaStorageLocation_ItemProp { get; set; }
		
		
		public InArgument<string> TrustGroupName { get; set; }
		public string TrustGroupName_DisplayArg { get; set; }
		
		
		public InArgument<object> TrustGroupName_Item { get; set; }
		public string TrustGroupName_ItemProp { get; set; }
		
		#endregion


        #region constructor

        public ReplicationAuthorityEntryAddition()
        {
            this.DisplayName = Activity_ResourceText.ReplicationAuthorityEntryAddition_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // All three inputs are required here, whereas ReplicationAuthorityInformation leaves
            // the trust group name unchecked.
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityEntryAddition_IP_PrimaryServer_Label, PrimaryServer_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityEntryAddition_IP_ReplicaStorageLocation_Label, ReplicaStorageLocation_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityEntryAddition_IP_TrustGroupName_Label, TrustGroupName_DisplayArg);
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
			
            // Each input uses one key string in both its ScriptArgument and its AddLinkedOjbect
            // call, as "PrimaryServer" does here. Renaming a key means changing both places.
            argumentList.Add(new ScriptArgument("PrimaryServer", this.PrimaryServer_ItemProp, typeof(string), this.PrimaryServer.Get(context), this.PrimaryServer.Direction.ToString(), true));
            this.AddLinkedOjbect("PrimaryServer", this.PrimaryServer_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("ReplicaStorageLocation", this.ReplicaStorageLocation_ItemProp, typeof(string), this.ReplicaStorageLocation.Get(context), this.ReplicaStorageLocation.Direction.ToString(), true));
            this.AddLinkedOjbect("ReplicaStorageLocation", this.ReplicaStorageLocation_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("TrustGroupName", this.TrustGroupName_ItemProp, typeof(string), this.TrustGroupName.Get(context), this.TrustGroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("TrustGroupName", this.TrustGroupName_Item.Get(context));
            
            // Result is added last, as the OutArgument plus the context rather than a value read
            // through Get.
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
