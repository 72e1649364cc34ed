/*
 * Workflow activity that identifies a server, database and table for a table-level check and
 * passes them to ExecuteDebug with the inherited Result and an ActionResult collection. All three
 * inputs are required by display text at design time. At run time each input becomes a
 * ScriptArgument entry followed by the linked object from its _Item argument under a shared key,
 * and the outputs come last.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Management;

namespace PolicyExecutor
{
    public sealed class SQLIntegrityCheckDBTables : ScriptActivity
    {
        public SQLIntegrityCheckDBTables()
        {
            DisplayName = GVCommon.Activity_ResourceText.SQLIntegrityCheckDBTables_DisplayName;
        }

        // Input parameters
        [Description("Database Host Server the GenericValetAgent will PING and the SQL Server on that host will be used.")]
        public InArgument<string> Server { get; set; }
        public string Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public string Server_ItemProp { get; set; }

        [Description("The Database")]
        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }

        [Description("The Table to DBCC CHECK DB")]
        public InArgument<string> TableName { get; set; }
        /// <summary>
        /// The script sees this value under the key TableName, while the index rebuild and
        /// reorganise activities use Table, so scripts differ in the name they read.
        /// </summary>
        public string TableName_DisplayArg { get; set; }
        public InArgument<object> TableName_Item { get; set; }
        public string TableName_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> ActionResult { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckDBTables_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckDBTables_IP_Database_Label, Database_DisplayArg);
            // Each call passes its own resource label, so each of the three inputs is checked on
            // its own.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckDBTables_IP_TableName_Label, TableName_DisplayArg);
      
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            // Cleared before the first entry is added.
            m_dicRunParameters.Clear();

            scriptArguments.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));
            // Same pattern as Server and Database: the entry carries the evaluated table name, the
            // item property name and the direction text, and the _Item object follows under the
            // key TableName.
            scriptArguments.Add(new ScriptArgument("TableName", TableName_ItemProp, typeof(string), TableName.Get(context), TableName.Direction.ToString(), true));
            AddLinkedOjbect("TableName", TableName_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            scriptArguments.Add(new ScriptArgument("ActionResult", typeof(IEnumerable<object>), context, ActionResult, false));
            
            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
