/*
 * Collects a default replication path, a nullable yes/no choice, a monitoring interval and a
 * monitoring start time, and passes them with an Int32 Result output to the inherited
 * ExecuteDebug. Validation accepts any combination of these as long as at least one is supplied.
 * Execute sends all four inputs, passing false as the last ScriptArgument flag where the other
 * activities here pass true.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;
using System.Activities.Validation;

namespace PolicyExecutor
{

    public sealed class ReplicationHostModifyReplicationSettings : ScriptActivity
    {

        #region properties
		
		
		public InArgument<string> DefaultReplicationLocalPath { get; set; }
		public string DefaultReplicationLocalPath_DisplayArg { get; set; }
		
		
		public InArgument<object> DefaultReplicationLocalPath_Item { get; set; }
		public string DefaultReplicationLocalPath_ItemProp { get; set; }
		
		
		/// <summary>
		/// This input has no display text, so validation tests whether the InArgument property
		/// itself is null. Binding any expression, even one that yields null at run time, counts as
		/// filled in.
		/// </summary>
		public InArgument<Boolean?> AllowReplicationFromAnyServer { get; set; }
		
		
		/// <summary>
		/// Carried as a string; nothing here parses it into a time span.
		/// </summary>
		public InArgument<string> MonitoringIntervalTimeSpan { get; set; }
		public string MonitoringIntervalTimeSpan_DisplayArg { get; set; }
		
		
		public InArgument<object> MonitoringIntervalTimeSpan_Item { get; set; }
		public string MonitoringIntervalTimeSpan_ItemProp { get; set; }
		
		
		public InArgument<string> MonitoringStartTime { get; set; }
		public string MonitoringStartTime_DisplayArg { get; set; }
		
		
		public InArgument<object> MonitoringStartTime_Item { get; set; }
		public string MonitoringStartTime_ItemProp { get; set; }
		
		#endregion


        #region constructor

        public ReplicationHostModifyReplicationSettings()
        {
            this.DisplayName = Activity_ResourceText.ReplicationHostModifyReplicationSettings_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // DefaultReplicationLocalPath is validated as required only when no other field is filled in.
            if (AllowReplicationFromAnyServer == null && string.IsNullOrEmpty(MonitoringIntervalTimeSpan_DisplayArg) && string.IsNullOrEmpty(MonitoringStartTime_DisplayArg))
                ValidateRequiredString(metadata, Activity_ResourceText.ReplicationHostModifyReplicationSettings_IP_DefaultReplicationLocalPath_Label, DefaultReplicationLocalPath_DisplayArg);
            
            // Fires only when all four inputs are absent. For example, an unbound
            // AllowReplicationFromAnyServer with three null or empty display strings raises it,
            // while any one non-empty display string or a bound flag suppresses it. In that
            // all-empty case the conditional required check above has also run, with an empty
            // path.
            if (AllowReplicationFromAnyServer == null && string.IsNullOrEmpty(DefaultReplicationLocalPath_DisplayArg) && string.IsNullOrEmpty(MonitoringIntervalTimeSpan_DisplayArg) && string.IsNullOrEmpty(MonitoringStartTime_DisplayArg))
            {
                metadata.AddValidationError(new ValidationError(
                                                "Replication Host Modify Replication Settings: Please complete at least one entry field")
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
            
			
            // Every input here passes false as the last constructor flag, where the other
            // activities in these files pass true for their inputs.
            argumentList.Add(new ScriptArgument("DefaultReplicationLocalPath", this.DefaultReplicationLocalPath_ItemProp, typeof(string), this.DefaultReplicationLocalPath.Get(context), this.DefaultReplicationLocalPath.Direction.ToString(), false));
            this.AddLinkedOjbect("DefaultReplicationLocalPath", this.DefaultReplicationLocalPath_Item.Get(context));
            
			
            // The nullable flag is passed without an item property or a linked object.
            argumentList.Add(new ScriptArgument("AllowReplicationFromAnyServer", typeof(bool?), this.AllowReplicationFromAnyServer.Get(context), this.AllowReplicationFromAnyServer.Direction.ToString(), false));
            
			
            argumentList.Add(new ScriptArgument("MonitoringIntervalTimeSpan", this.MonitoringIntervalTimeSpan_ItemProp, typeof(string), this.MonitoringIntervalTimeSpan.Get(context), this.MonitoringIntervalTimeSpan.Direction.ToString(), false));
            this.AddLinkedOjbect("MonitoringIntervalTimeSpan", this.MonitoringIntervalTimeSpan_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("MonitoringStartTime", this.MonitoringStartTime_ItemProp, typeof(string), this.MonitoringStartTime.Get(context), this.MonitoringStartTime.Direction.ToString(), false));
            this.AddLinkedOjbect("MonitoringStartTime", this.MonitoringStartTime_Item.Get(context));
            
            // Result is added after the four inputs, as the OutArgument with the context.
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
