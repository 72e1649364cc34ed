/*
 * Collects the current primary server, replica storage location and trust group name, plus a new
 * storage location and a new trust group name. It passes them with an Int32 Result output to the
 * inherited ExecuteDebug. CacheMetadata requires the three current fields and adds its own error
 * when both new fields are empty, so at least one of them has to be given. Execute then sends all
 * five inputs in declaration order, each with its linked object, whether or not the new ones were
 * filled in.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;
using System.Activities.Validation;

namespace PolicyExecutor
{

    public sealed class ReplicationAuthorityModify : ScriptActivity
    {

        #region properties
		
		
		public InArgument<string> CurrentPrimaryServer { get; set; }
		public string CurrentPrimaryServer_DisplayArg { get; set; }
		
		
		public InArgument<object> CurrentPrimaryServer_Item { get; set; }
		public string CurrentPrimaryServer_ItemProp { get; set; }
		
		
		public InArgument<string> CurrentReplicaStorageLocation { get; set; }
		public string CurrentReplicaStorageLocation_DisplayArg { get; set; }
		
		
		public InArgument<object> CurrentReplicaStorageLocation_Item { get; set; }
		public string CurrentReplicaStorageLocation_ItemProp { get; set; }
		
		
		public InArgument<string> CurrentTrustGroupName { get; set; }
		public string CurrentTrustGroupName_DisplayArg { get; set; }
		
		
		public InArgument<object> CurrentTrustGroupName_Item { get; set; }
		public string CurrentTrustGroupName_ItemProp { get; set; }
		
		
		/// <summary>
		/// Not required on its own. It forms an either-or pair with NewTrustGroupName, checked in
		/// CacheMetadata.
		/// </summary>
		public InArgument<string> NewReplicaStorageLocation { get; set; }
		public string NewReplicaStorageLocation_DisplayArg { get; set; }
		
		
		public InArgument<object> NewReplicaStorageLocation_Item { get; set; }
		public string NewReplicaStorageLocation_ItemProp { get; set; }
		
		
		public InArgument<string> NewTrustGroupName { get; set; }
		public string NewTrustGroupName_DisplayArg { get; set; }
		
		
		public InArgument<object> NewTrustGroupName_Item { get; set; }
		public string NewTrustGroupName_ItemProp { get; set; }
		
		#endregion


        #region constructor

        public ReplicationAuthorityModify()
        {
            this.DisplayName = Activity_ResourceText.ReplicationAuthorityModify_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // The three current fields are each checked individually through their display text
            // and resource label.
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityModify_IP_CurrentPrimaryServer_Label, CurrentPrimaryServer_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityModify_IP_CurrentReplicaStorageLocation_Label, CurrentReplicaStorageLocation_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityModify_IP_CurrentTrustGroupName_Label, CurrentTrustGroupName_DisplayArg);
            
            // Both display strings go through IsNullOrEmpty, so null and "" count the same. For
            // example, an empty new location with non-empty trust group text passes, while null
            // for one and "" for the other raises the error.
            if (string.IsNullOrEmpty(NewReplicaStorageLocation_DisplayArg) && string.IsNullOrEmpty(NewTrustGroupName_DisplayArg))
            {
                // The message is a literal string rather than a resource label like those above.
                // This check adds it at most once, however many current fields also fail.
                metadata.AddValidationError(new ValidationError(
                                                "Please enter one or both of the following fields: New Replica Storage Folder, New Trust Group Name")
                                            );
            }
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
			
            argumentList.Add(new ScriptArgument("CurrentPrimaryServer", this.CurrentPrimaryServer_ItemProp, typeof(string), this.CurrentPrimaryServer.Get(context), this.CurrentPrimaryServer.Direction.ToString(), true));
            this.AddLinkedOjbect("CurrentPrimaryServer", this.CurrentPrimaryServer_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("CurrentReplicaStorageLocation", this.CurrentReplicaStorageLocation_ItemProp, typeof(string), this.CurrentReplicaStorageLocation.Get(context), this.CurrentReplicaStorageLocation.Direction.ToString(), true));
            this.AddLinkedOjbect("CurrentReplicaStorageLocation", this.CurrentReplicaStorageLocation_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("CurrentTrustGroupName", this.CurrentTrustGroupName_ItemProp, typeof(string), this.CurrentTrustGroupName.Get(context), this.CurrentTrustGroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("CurrentTrustGroupName", this.CurrentTrustGroupName_Item.Get(context));
            
			
            // The new fields are added unconditionally. Execute does not repeat the either-or
            // check, which exists only in CacheMetadata.
            argumentList.Add(new ScriptArgument("NewReplicaStorageLocation", this.NewReplicaStorageLocation_ItemProp, typeof(string), this.NewReplicaStorageLocation.Get(context), this.NewReplicaStorageLocation.Direction.ToString(), true));
            this.AddLinkedOjbect("NewReplicaStorageLocation", this.NewReplicaStorageLocation_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("NewTrustGroupName", this.NewTrustGroupName_ItemProp, typeof(string), this.NewTrustGroupName.Get(context), this.NewTrustGroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("NewTrustGroupName", this.NewTrustGroupName_Item.Get(context));
            
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
