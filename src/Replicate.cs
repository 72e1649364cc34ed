using System;
using System.Collections.Generic;
using System.Activities;
using System.Activities.Expressions;
using log4net;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity for Replicate command 
    /// </summary>
    public sealed class Replicate : ScriptActivity
    {
        /// <summary>
        /// DSAList, specify DSA Server name or IP address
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
        /// NamingContext property name
        /// </summary>
        public string NamingContext_ItemProp { get; set; }

        /// <summary>
        /// SrcDC, specify the source domain controller.
        /// </summary>
        public InArgument<string> SrcDC { get; set; }

        /// <summary>
        /// SrcDC display name
        /// </summary>
        public string SrcDC_DisplayArg { get; set; }

        /// <summary>
        /// SrcDC item
        /// </summary>
        public InArgument<Object> SrcDC_Item { get; set; }

        /// <summary>
        /// SrcDC property name
        /// </summary>
        public string SrcDC_ItemProp { get; set; }

        /// <summary>
        /// DSAType, specify the type of the DSA server
        /// </summary>
        [RequiredArgument]
        public InArgument<string> DSAType { get; set; }

        /// <summary>
        /// Replication results
        /// </summary>
        public OutArgument<IEnumerable<Object>> ReplicationResults { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Replicate()
        {
            // The literal "All" default keeps the DSAList check in CacheMetadata from firing on a
            // freshly dropped activity.
            DisplayName = Activity_ResourceText.Replicate_DisplayName;
            DSAType = "All";
        }

        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata must be cached first so the argument checks below see the registered
            // arguments.
            base.CacheMetadata(metadata);            

            // The check applies only when DSAType is a literal; a variable or expression is not
            // known while metadata is cached. Only "Site" and "DC" need DSAList, and the
            // ordinal compare is case-sensitive, so "site" skips the check.
            Literal<string> dsaTypeLiteral = this.DSAType == null ? null : this.DSAType.Expression as Literal<string>;
            if (dsaTypeLiteral != null && (string.Compare("Site", dsaTypeLiteral.Value) == 0 || string.Compare("DC", dsaTypeLiteral.Value) == 0))
            {
                // With "All" the script picks the servers itself, so DSAList may stay empty.
                ValidateRequiredString(metadata, Activity_ResourceText.Replicate_IP_DSAList_Label, DSAList_DisplayArg);
            }
        }

        /// <summary>
        /// Execute method  
        /// </summary>
        /// <param name="context">NativeActivityContext</param>
        protected override void Execute(NativeActivityContext context)
        {
            var oRunParm = new List<ScriptArgument>();
            // The run parameter dictionary is instance state shared across executions, so it is
            // cleared before each run to drop linked objects from the previous one.
            m_dicRunParameters.Clear();
            //add input and output arguments to the run parameter list
            oRunParm.Add(new ScriptArgument("DSAList", DSAList_ItemProp, typeof(string), DSAList.Get(context), DSAList.Direction.ToString(), true));
            // The linked item is registered under the same name as its script argument, which
            // pairs the two; the names must stay in step.
            AddLinkedOjbect("DSAList", DSAList_Item.Get(context));
            oRunParm.Add(new ScriptArgument("NamingContext", NamingContext_ItemProp, typeof(string), NamingContext.Get(context), NamingContext.Direction.ToString(), true));
            AddLinkedOjbect("NamingContext", NamingContext_Item.Get(context));
            oRunParm.Add(new ScriptArgument("SrcDC", SrcDC_ItemProp, typeof(string), SrcDC.Get(context), SrcDC.Direction.ToString(), true));
            AddLinkedOjbect("SrcDC", SrcDC_Item.Get(context));
            // DSAType has no item or property overload because it is chosen from a fixed list
            // rather than linked to an object.
            oRunParm.Add(new ScriptArgument("DSAType", typeof(string), DSAType.Get(context), DSAType.Direction.ToString(), true));            
            // Output arguments take the context and target so the script's result can be written
            // back into the workflow.
            oRunParm.Add(new ScriptArgument("ReplicationResults", typeof(IEnumerable<Object>), context, ReplicationResults));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            
            // Every input is gathered before this call; any argument added after it never reaches
            // the script.
            ExecuteDebug(oRunParm);
        }
    }
}
