using GVCommon;
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using log4net;

namespace PolicyExecutor
{
    /// <summary>
    /// Activity for ReplicationPartners command 
    /// </summary>
    public sealed class ReplicationPartners : ScriptActivity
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
        /// DSAList item property name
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
        /// NamingContext item property name
        /// </summary>
        public string NamingContext_ItemProp { get; set; }


        /// <summary>
        /// DSAType, specify the type of DSA server name.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> DSAType { get; set; }


        /// <summary>
        /// ErrorsOnly, retrieve replication partners errors only.
        /// </summary>
        [RequiredArgument]
        public InArgument<bool> ErrorsOnly { get; set; }

        /// <summary>
        /// Replication partners
        /// </summary>
        public OutArgument<IEnumerable<Object>> RepPartners { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReplicationPartners()
        {
            // Defaults match the un-filtered case: all partners of all DSA types.
            DisplayName = Activity_ResourceText.ReplicationPartners_DisplayName;
            ErrorsOnly = false;
            DSAType = "All";
        }

        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Only a literal DSAType can be inspected here; a bound expression skips this check.
            // Only "Site" and "DC" (case-sensitive) require a DSAList.
            var oDSATypeLiteral = this.DSAType.Expression as Literal<string>;
            if (oDSATypeLiteral != null && (string.Compare("Site", oDSATypeLiteral.Value) == 0 || string.Compare("DC", oDSATypeLiteral.Value) == 0))
            {
                // For "All" the DSA list is optional, so no required-string check is made.
                ValidateRequiredString(metadata, Activity_ResourceText.ReplicationPartners_IP_DSAList_Label, DSAList_DisplayArg);
            }
        }



        /// <summary>
        /// Execute method  
        /// </summary>
        /// <param name="context">NativeActivityContext</param>
        protected override void Execute(NativeActivityContext context)
        {
            var oRunParm = new List<ScriptArgument>();
            // Clearing shared run parameters keeps linked objects from an earlier execution out of
            // this one.
            m_dicRunParameters.Clear();

            //add input and output arguments to the run parameter list
            oRunParm.Add(new ScriptArgument("DSAList", DSAList_ItemProp, typeof(string), DSAList.Get(context), DSAList.Direction.ToString(), true));
            // The linked object name must equal the script argument name above it.
            AddLinkedOjbect("DSAList", DSAList_Item.Get(context));
            oRunParm.Add(new ScriptArgument("NamingContext", NamingContext_ItemProp, typeof(string), NamingContext.Get(context), NamingContext.Direction.ToString(), true));
            AddLinkedOjbect("NamingContext", NamingContext_Item.Get(context));
            oRunParm.Add(new ScriptArgument("DSAType", typeof(string), DSAType.Get(context), DSAType.Direction.ToString(), true));
            // The bool value is declared as a string argument, so the script receives it in text
            // form rather than as a typed boolean.
            oRunParm.Add(new ScriptArgument("ErrorsOnly", typeof(string), ErrorsOnly.Get(context), ErrorsOnly.Direction.ToString(), true));
            oRunParm.Add(new ScriptArgument("RepPartners", typeof(IEnumerable<Object>), context, RepPartners));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            
            // Runs the script with the collected arguments; RepPartners and Result are filled from
            // its output.
            ExecuteDebug(oRunParm);
        }
    }
}
