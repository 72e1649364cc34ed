/*
 * Workflow activity that asks the inherited script runner for the databases on a computer,
 * optionally limited by instance name. CacheMetadata requires only the Computer display text.
 * Execute reads both inputs and registers their linked objects. It attaches formatters to the
 * InstanceName entry and to the DatabaseList output, then calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class ListSQLDatabases : ScriptActivity
    {
        public ListSQLDatabases()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ListSQLDatabases_DisplayName;
        }

        [Description("The ComputerName of computer which hosts the SQL database.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ListSQLDatabases_IP_Computer_Label)]
        public InArgument<String> Computer { get; set; }
        public String Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public String Computer_ItemProp { get; set; }

        /// <summary>
        /// No check in CacheMetadata covers InstanceName, so it may be left blank in the designer.
        /// </summary>
        [Description("The SQL Instance name of the database.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ListSQLDatabases_IP_InstanceName_Label)]
        public InArgument<String> InstanceName { get; set; }
        public String InstanceName_DisplayArg { get; set; }
        public InArgument<object> InstanceName_Item { get; set; }
        public String InstanceName_ItemProp { get; set; }

        /// <summary>
        /// Declares two String columns, Database and Instance. These match the keys given to
        /// ResultsFormatterDic in Execute.
        /// </summary>
        [Description("The resulting list of database names.")]
        [GVCommon.MultipleOutputAttribute("Database", "String", "Instance", "String")]
        public OutArgument<IEnumerable<object>> DatabaseList { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // Only Computer is validated, after the base registration.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ListSQLDatabases_IP_Computer_Label, Computer_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // Rebuilt on each run. The order is Computer, InstanceName, Result, then DatabaseList.
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // Required Argument
            parameters.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(String), Computer.Get(context), this.Computer.Direction.ToString(), true));
            this.AddLinkedOjbect("Computer", Computer_Item.Get(context));

            // Optional Argument
            parameters.Add(new ScriptArgument("InstanceName", InstanceName_ItemProp, typeof(String), InstanceName.Get(context), this.InstanceName.Direction.ToString(), true,
                new ResultFormatterString("DatabaseInstance", ResultFormatterString.StringResultType.Object)));
            // InstanceName is the only input given a formatter here: a ResultFormatterString named
            // "DatabaseInstance" with the Object result type.
            this.AddLinkedOjbect("InstanceName", InstanceName_Item.Get(context));

            // Standard Result
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Standard Output Parameter
            parameters.Add(new ScriptArgument("DatabaseList", typeof(IEnumerable<object>), context, this.DatabaseList, false, new ResultsFormatterDic(new[] { "Database", "Instance" }, "object")));

            // DatabaseList is formatted by ResultsFormatterDic with the keys "Database" and
            // "Instance" and the type string "object".
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
