/*
 * Collects a primary server, a replica storage location and a trust group name, and passes them to
 * the inherited ExecuteDebug with three outputs: an enumerable of entries, a row count and an
 * Int32 Result. CacheMetadata checks display text only for the server and the storage location.
 * Execute reads each input, registers its linked object, then appends the outputs as OutArgument
 * references paired with the context.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationAuthorityInformation : ScriptActivity
    {

        #region properties
		
		
		public InArgument<string> PrimaryServer { get; set; }
		public string PrimaryServer_DisplayArg { get; set; }
		
		
		public InArgument<object> PrimaryServer_Item { get; set; }
		public string PrimaryServer_ItemProp { get; set; }
		
		
		public InArgument<string> ReplicaStorageLocation { get; set; }
		public string ReplicaStorageLocation_DisplayArg { get; set; }
		
		
		public InArgument<object> ReplicaStorageLocation_Item { get; set; }
		public string ReplicaStorageLocation_ItemProp { get; set; }
		
		
		/// <summary>
		/// TrustGroupName has no CacheMetadata check, so it can be left blank at design time and is
		/// still passed to the script.
		/// </summary>
		public InArgument<string> TrustGroupName { get; set; }
		public string TrustGroupName_DisplayArg { get; set; }
		
		
		public InArgument<object> TrustGroupName_Item { get; set; }
		public string TrustGroupName_ItemProp { get; set; }
		
		
		/// <summary>
		/// Typed IEnumerable&lt;Object&gt;, and Execute declares the same type for its
		/// ScriptArgument, so changing one means changing the other.
		/// </summary>
		public OutArgument<IEnumerable<Object>> ReplAuthEntry { get; set; }
		
		
		/// <summary>
		/// Declared as int and matched by typeof(Int32) in Execute.
		/// </summary>
		public OutArgument<int> ReplAuthEntryRowCount { get; set; }
		
		#endregion


        #region constructor

        public ReplicationAuthorityInformation()
        {
            this.DisplayName = Activity_ResourceText.ReplicationAuthorityInformation_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // TrustGroupName is left out of these checks, unlike in
            // ReplicationAuthorityEntryAddition.
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityInformation_IP_PrimaryServer_Label, PrimaryServer_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityInformation_IP_ReplicaStorageLocation_Label, ReplicaStorageLocation_DisplayArg);
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
			
            argumentList.Add(new ScriptArgument("PrimaryServer", this.PrimaryServer_ItemProp, typeof(string), this.PrimaryServer.Get(context), this.PrimaryServer.Direction.ToString(), true));
            this.AddLinkedOjbect("PrimaryServer", this.PrimaryServer_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("ReplicaStorageLocation", this.ReplicaStorageLocation_ItemProp, typeof(string), this.ReplicaStorageLocation.Get(context), this.ReplicaStorageLocation.Direction.ToString(), true));
            this.AddLinkedOjbect("ReplicaStorageLocation", this.ReplicaStorageLocation_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("TrustGroupName", this.TrustGroupName_ItemProp, typeof(string), this.TrustGroupName.Get(context), this.TrustGroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("TrustGroupName", this.TrustGroupName_Item.Get(context));
            
			
            // Both outputs are added after every input and before Result, each as the OutArgument
            // with the context rather than a value read through Get.
            argumentList.Add(new ScriptArgument("ReplAuthEntry", typeof(IEnumerable<Object>), context, this.ReplAuthEntry, false));
            
			
            argumentList.Add(new ScriptArgument("ReplAuthEntryRowCount", typeof(Int32), context, this.ReplAuthEntryRowCount, false));
            
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
