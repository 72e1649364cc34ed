using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
using log4net;

namespace PolicyExecutor
{
    /// <summary>
    /// A list of domain trusts
    /// </summary>
    public sealed class TrustList : ScriptActivity
    {
        /// <summary>
        /// Computer name
        /// </summary>
        public InArgument<string> ComputerName { get; set; }
        /// <summary>
        /// Computer name display name
        /// </summary>
        public string ComputerName_DisplayArg { get; set; }
        /// <summary>
        /// Computer name item
        /// </summary>
        public InArgument<Object> ComputerName_Item { get; set; }
        /// <summary>
        /// Computer name item property name
        /// </summary>
        public string ComputerName_ItemProp { get; set; }


        /// <summary>
        /// Domain trusts
        /// </summary>
        public OutArgument<IEnumerable<Object>> ListTrusts { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TrustList()
        {
            DisplayName = Activity_ResourceText.TrustList_DisplayName;
        }


        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // No validation: ComputerName is optional here.
            base.CacheMetadata(metadata);
        }


        /// <summary>
        /// Execute method  
        /// </summary>
        /// <param name="context">NativeActivityContext</param>
        protected override void Execute(NativeActivityContext context)
        {
            var oRunParm = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            oRunParm.Add(new ScriptArgument("ComputerName", ComputerName_ItemProp, typeof(string), ComputerName.Get(context), ComputerName.Direction.ToString(), true));
            AddLinkedOjbect("ComputerName", ComputerName_Item.Get(context));
            // The formatter reduces each trust to Source, Target, Type and Direction; these names
            // must match properties the script emits.
            oRunParm.Add(new ScriptArgument("ListTrusts", typeof(IEnumerable<Object>), context, ListTrusts, false, new ResultsFormatterDic(new List<string> { "Source", "Target", "Type", "Direction" }, "object")));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            
            // ListTrusts and Result are set from the script output during this call.
            ExecuteDebug(oRunParm);
        }
    }
}
