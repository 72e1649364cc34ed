/*
 * Workflow activity that asks the inherited script runner for the SQL instances on one computer.
 * CacheMetadata requires the Computer display text. Execute reads Computer and registers its
 * linked object. It then adds the inherited AssemblyName, the Result entry and the InstanceList
 * output, and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class ListSQLInstances : ScriptActivity
    {
        public ListSQLInstances()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ListSQLInstances_DisplayName;
        }

        [Description("The Computer name of the computer which hosts the SQL database.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ListSQLInstances_IP_Computer_Label)]
        public InArgument<String> Computer { get; set; }
        public String Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public String Computer_ItemProp { get; set; }

        /// <summary>
        /// Declares two String columns, Service and State, for each returned item.
        /// </summary>
        [Description("The resulting list of database instances.")]
        [GVCommon.MultipleOutputAttribute("Service", "String", "State", "String")]
        public OutArgument<IEnumerable<object>> InstanceList { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // Computer is the only input, and it is validated after the base registration.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ListSQLInstances_IP_Computer_Label, Computer_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            // Clears the inherited m_dicRunParameters so this run starts without entries from an
            // earlier one.
            m_dicRunParameters.Clear();

            // Required Argument
            parameters.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(String), Computer.Get(context), this.Computer.Direction.ToString(), true));
            this.AddLinkedOjbect("Computer", Computer_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("AssemblyName", typeof(String), AssemblyName.Get(context), this.AssemblyName.Direction.ToString(), true, false));
        
            // Standard Result
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Standard Output Parameter
            parameters.Add(new ScriptArgument("InstanceList", typeof(IEnumerable<object>), context, this.InstanceList, false));
		
            // The list holds Computer, AssemblyName, Result and InstanceList in that order.
            // AssemblyName is not declared in this class and has no linked object.
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
