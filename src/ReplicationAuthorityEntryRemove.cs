/*
 * Collects a flag, a selector string and a server or trust group name, and passes them with an
 * Int32 Result output to the inherited ExecuteDebug. The name becomes required in validation only
 * when the flag's design-time expression text reads False. Execute sends all three inputs whatever
 * the flag holds, so SrvTrustName reaches the script even when it was not required.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationAuthorityEntryRemove : ScriptActivity
    {

        #region properties
		
		
		public InArgument<bool> RemoveAllEntries { get; set; }
		
		
		/// <summary>
		/// A plain string with no display text, no linked object and no validation check. Its value
		/// is passed exactly as read from the context.
		/// </summary>
		public InArgument<string> UsePrimaryServerorTrustGroupName { get; set; }
		
		
		public InArgument<string> SrvTrustName { get; set; }
		public string SrvTrustName_DisplayArg { get; set; }
		
		
		public InArgument<object> SrvTrustName_Item { get; set; }
		public string SrvTrustName_ItemProp { get; set; }
		
		#endregion


        #region constructor

        public ReplicationAuthorityEntryRemove()
        {
            this.DisplayName = Activity_ResourceText.ReplicationAuthorityEntryRemove_DisplayName;
            // The bool converts implicitly to an InArgument holding a literal false, and
            // CacheMetadata examines this argument through its expression text.
            this.RemoveAllEntries = false; 
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // The test compares the expression's text with Boolean.FalseString, not a runtime
            // value. Only text that is exactly False turns on the SrvTrustName check; true or any
            // other expression text skips it.
            if(this.RemoveAllEntries != null && this.RemoveAllEntries.Expression.ToString().Equals(System.Boolean.FalseString))
            {
                ValidateRequiredString(metadata, Activity_ResourceText.ReplicationAuthorityEntryRemove_IP_SrvTrustName_Label, SrvTrustName_DisplayArg);
            }
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
			
            // The flag is passed with the five-argument form, with no item property and no linked
            // object.
            argumentList.Add(new ScriptArgument("RemoveAllEntries", typeof(bool), this.RemoveAllEntries.Get(context), this.RemoveAllEntries.Direction.ToString(), true));
            
			
            argumentList.Add(new ScriptArgument("UsePrimaryServerorTrustGroupName", typeof(string), this.UsePrimaryServerorTrustGroupName.Get(context), this.UsePrimaryServerorTrustGroupName.Direction.ToString(), true));
            
			
            argumentList.Add(new ScriptArgument("SrvTrustName", this.SrvTrustName_ItemProp, typeof(string), this.SrvTrustName.Get(context), this.SrvTrustName.Direction.ToString(), true));
            this.AddLinkedOjbect("SrvTrustName", this.SrvTrustName_Item.Get(context));
            
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
