/*
 * Workflow activity that asks the inherited script runner for the listening ports of SQL instances
 * on a computer. CacheMetadata requires the Computer display text. Execute reads Computer,
 * registers its linked object, adds the Result and PortList output entries and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class ListSQLPorts : ScriptActivity
    {
        public ListSQLPorts()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ListSQLPorts_DisplayName;
        }

        [Description("The Computer name of the computer which hosts the SQL database.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ListSQLPorts_IP_Computer_Label)]
        public InArgument<String> Computer { get; set; }
        public String Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public String Computer_ItemProp { get; set; }

        /// <summary>
        /// A single column, Port, typed as Decimal.
        /// </summary>
        [Description("The resulting list of database instance listening ports.")]
        [GVCommon.MultipleOutputAttribute("Port", "Decimal")]
        public OutArgument<IEnumerable<object>> PortList { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // Computer is the only input, and it is validated after the base registration.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ListSQLPorts_IP_Computer_Label, Computer_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // Rebuilt on each run. The order is Computer, Result, then PortList.
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // Required Argument
            parameters.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(String), Computer.Get(context), this.Computer.Direction.ToString(), true));
            this.AddLinkedOjbect("Computer", Computer_Item.Get(context));

            // Standard Result
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Standard Output Parameter
            parameters.Add(new ScriptArgument("PortList", typeof(IEnumerable<object>), context, this.PortList, false));
		
            // Passes the three-entry list to the inherited runner. No output is set in this
            // method.
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
