using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
using log4net;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity for ReplicationSummary command 
    /// </summary>
    public sealed class ReplicationSummary : ScriptActivity
    {
        /// <summary>
        /// DSAList, specify a comma separate list of DSA Server name or IP addresses
        /// </summary>
        public InArgument<string> DSAList { get; set; }
        /// <summary>
        /// DSAList display name
        /// </summary>
        public string DSAList_DisplayArg { get; set; }
        /// <summary>
        /// DSAList item
        /// </summary>
        public InArgument<Object> DSAList_Item { get; set; }
        /// <summary>
        /// DSAList property name
        /// </summary>
        public string DSAList_ItemProp { get; set; }


        /// <summary>
        /// DSAType, specify the type of DSA server name.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> DSAType { get; set; }  
        /// <summary>
        /// Replicates, specify the type of replication server to get a summary for.
        /// </summary>
        public InArgument<string> Replicates { get; set; }        

        /// <summary>
        /// ErrorsOnly, retrieve replication partners errors only.
        /// </summary>
        [RequiredArgument]
        public InArgument<bool> ErrorsOnly { get; set; }


        /// <summary>
        /// Summary of replication
        /// </summary>
        public OutArgument<IEnumerable<Object>> RepSumm { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReplicationSummary()
        {
            // Defaults select all DSA types, both replication directions and no error filtering.
            DisplayName = GVCommon.Activity_ResourceText.ReplicationSummary_DisplayName;
            ErrorsOnly = false;
            DSAType = "All";
            // "BOTH" is the value passed to the script when Replicates is left unset.
            Replicates = "BOTH";
        }

        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Unlike Replicate, no DSAList check is made here, so the list is optional for every
            // DSAType.
            base.CacheMetadata(metadata);
        }



        /// <summary>
        /// Execute method  
        /// </summary>
        /// <param name="context">NativeActivityContext</param>
        protected override void Execute(NativeActivityContext context)
        {
            var oRunParm = new List<ScriptArgument>();
            // Run parameters persist on the instance, so they are cleared before each run.
            m_dicRunParameters.Clear();

            //add input and output arguments to the run parameter list
            oRunParm.Add(new ScriptArgument("DSAList", DSAList_ItemProp, typeof(string), DSAList.Get(context), DSAList.Direction.ToString(), true));
            AddLinkedOjbect("DSAList", DSAList_Item.Get(context));
            oRunParm.Add(new ScriptArgument("DSAType", typeof(string), DSAType.Get(context), DSAType.Direction.ToString(), true));
            oRunParm.Add(new ScriptArgument("Replicates", typeof(string), Replicates.Get(context), Replicates.Direction.ToString(), true));
            // ErrorsOnly is a bool but is declared to the script as a string.
            oRunParm.Add(new ScriptArgument("ErrorsOnly", typeof(string), ErrorsOnly.Get(context), ErrorsOnly.Direction.ToString(), true));
            oRunParm.Add(new ScriptArgument("RepSumm", typeof(IEnumerable<Object>), context, RepSumm));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));

            // RepSumm and Result are set from the script output during this call.
            ExecuteDebug(oRunParm);
        }
    }
}
