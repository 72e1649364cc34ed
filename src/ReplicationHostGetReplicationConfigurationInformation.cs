/*
 * Passes ten typed output arguments and an Int32 Result to the inherited ExecuteDebug, with no
 * inputs at all. CacheMetadata adds no checks. Execute only builds the output list, each entry
 * pairing an OutArgument with the context and a declared type that matches its property.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationHostGetReplicationConfigurationInformation : ScriptActivity
    {

        #region properties
		
		
		public OutArgument<Boolean> ReplicationEnabled { get; set; }
		
		
		public OutArgument<Boolean> ReplicationAllowedFromAnyServer { get; set; }
		
		
		public OutArgument<String> AllowedAuthenticationType { get; set; }
		
		
		/// <summary>
		/// Typed Double rather than an integer type, and the ScriptArgument in Execute declares
		/// Double too, so the two must change together.
		/// </summary>
		public OutArgument<Double> KerberosAuthenticationPort { get; set; }
		
		
		/// <summary>
		/// The interval and start time are both strings, not TimeSpan or DateTime, matching
		/// typeof(String) in Execute.
		/// </summary>
		public OutArgument<String> MonitoringInterval { get; set; }
		
		
		public OutArgument<String> MonitoringStartTime { get; set; }
		
		
		public OutArgument<String> DefaultStorageLocation { get; set; }
		
		
		/// <summary>
		/// The three enumerable outputs use IEnumerable&lt;Object&gt;, so readers receive untyped
		/// elements.
		/// </summary>
		public OutArgument<IEnumerable<Object>> OperationalStatus { get; set; }
		
		
		public OutArgument<IEnumerable<Object>> StatusDescriptions { get; set; }
		
		
		public OutArgument<IEnumerable<Object>> AuthorizationEntries { get; set; }
		
		#endregion


        #region constructor

        public ReplicationHostGetReplicationConfigurationInformation()
        {
            this.DisplayName = Activity_ResourceText.ReplicationHostGetReplicationConfigurationInformation_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
			
            // Every output is added as the OutArgument with the context, never as a value read
            // through Get, and always with false as the last argument.
            argumentList.Add(new ScriptArgument("ReplicationEnabled", typeof(Boolean), context, this.ReplicationEnabled, false));
            
			
            argumentList.Add(new ScriptArgument("ReplicationAllowedFromAnyServer", typeof(Boolean), context, this.ReplicationAllowedFromAnyServer, false));
            
			
            argumentList.Add(new ScriptArgument("AllowedAuthenticationType", typeof(String), context, this.AllowedAuthenticationType, false));
            
			
            argumentList.Add(new ScriptArgument("KerberosAuthenticationPort", typeof(Double), context, this.KerberosAuthenticationPort, false));
            
			
            argumentList.Add(new ScriptArgument("MonitoringInterval", typeof(String), context, this.MonitoringInterval, false));
            
			
            argumentList.Add(new ScriptArgument("MonitoringStartTime", typeof(String), context, this.MonitoringStartTime, false));
            
			
            argumentList.Add(new ScriptArgument("DefaultStorageLocation", typeof(String), context, this.DefaultStorageLocation, false));
            
			
            argumentList.Add(new ScriptArgument("OperationalStatus", typeof(IEnumerable<Object>), context, this.OperationalStatus, false));
            
			
            argumentList.Add(new ScriptArgument("StatusDescriptions", typeof(IEnumerable<Object>), context, this.StatusDescriptions, false));
            
			
            argumentList.Add(new ScriptArgument("AuthorizationEntries", typeof(IEnumerable<Object>), context, this.AuthorizationEntries, false));
            
            // Result comes after the ten named outputs, as in every other activity here.
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
