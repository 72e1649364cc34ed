using System;
using System.Collections.Generic;
using System.Activities;
using System.Activities.Expressions;
using log4net;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity for Synchronization command 
    /// </summary>
    public sealed class Synchronize : ScriptActivity
    {
        /// <summary>
        /// The domain controller
        /// </summary>
        public InArgument<string> DC { get; set; }

        /// <summary>
        /// The domain controller display name
        /// </summary>
        public string DC_DisplayArg { get; set; }

        /// <summary>
        /// The domain controller item
        /// </summary>
        public InArgument<Object> DC_Item { get; set; }

        /// <summary>
        /// The domain controller item property name
        /// </summary>
        public string DC_ItemProp { get; set; }

        /// <summary>
        /// NamingContext, specify the source naming-context (partition) of a specific directory partition.  
        /// </summary>
        public InArgument<string> NamingContext { get; set; }

        /// <summary>
        /// NamingContext display name
        /// </summary>
        public string NamingContext_DisplayArg { get; set; }

        /// <summary>
        /// NamingContext item
        /// </summary>
        public InArgument<Object> NamingContext_Item { get; set; }

        /// <summary>
        /// NamingContext item property name
        /// </summary>
        public string NamingContext_ItemProp { get; set; }

        /// <summary>
        /// SyncServers, synchronize  a comma separate list of DSA Server name or IP addresses.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> SyncServers { get; set; }


        /// <summary>
        /// AllNCs, Synchronize with all NCs
        /// </summary>
        [RequiredArgument]
        public InArgument<bool> AllNCs { get; set; }


        /// <summary>
        /// AbortSync, abort a sync request
        /// </summary>
        [RequiredArgument]
        public InArgument<bool> AbortSync { get; set; }

        /// <summary>
        /// Replication synchronization results
        /// </summary>
        public OutArgument<IEnumerable<Object>> SyncResults { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Synchronize()
        {
            // Defaults sync a single naming context against this site's servers without aborting.
            DisplayName = Activity_ResourceText.Synchronize_DisplayName;
            AllNCs = false;
            AbortSync = false;
            // "ThisSite" is the value passed when SyncServers is left unset.
            SyncServers = "ThisSite";
        }


        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only a literal AllNCs can be checked here; a bound expression is known only at run time.
            // When AllNCs is false a naming context is needed.
            var allNCsLiteral = AllNCs.Expression as Literal<bool>;
            if (allNCsLiteral != null && !allNCsLiteral.Value)
            {
                // With AllNCs true every partition syncs, so NamingContext may be empty.
                ValidateRequiredString(metadata, Activity_ResourceText.Synchronize_IP_NamingContext_Label, NamingContext_DisplayArg);
            }
        }


        /// <summary>
        /// Execute method  
        /// </summary>
        /// <param name="context">NativeActivityContext</param>
        protected override void Execute(NativeActivityContext context)
        {
            var oRunParm = new List<ScriptArgument>();
            // Run parameters are cleared because they persist on the activity between executions.
            m_dicRunParameters.Clear();
            oRunParm.Add(new ScriptArgument("DC", DC_ItemProp, typeof(string), DC.Get(context), DC.Direction.ToString(), true));
            AddLinkedOjbect("DC", DC_Item.Get(context));
            oRunParm.Add(new ScriptArgument("NamingContext", NamingContext_ItemProp, typeof(string), NamingContext.Get(context), NamingContext.Direction.ToString(), true));
            AddLinkedOjbect("NamingContext", NamingContext_Item.Get(context));
            // The bool flags are declared to the script as strings.
            oRunParm.Add(new ScriptArgument("AllNCs", typeof(string), AllNCs.Get(context), AllNCs.Direction.ToString(), true));
            oRunParm.Add(new ScriptArgument("AbortSync", typeof(string), AbortSync.Get(context), AbortSync.Direction.ToString(), true));
            oRunParm.Add(new ScriptArgument("SyncServers", typeof(string), SyncServers.Get(context), SyncServers.Direction.ToString(), true));
            oRunParm.Add(new ScriptArgument("SyncResults", typeof(IEnumerable<Object>), context, SyncResults));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            
            // SyncResults and Result are set from the script output here.
            ExecuteDebug(oRunParm);
        }
    }
}
