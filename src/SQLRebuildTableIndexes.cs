/*
 * Workflow activity that sends a server, database and table to ExecuteDebug for an index rebuild,
 * with the inherited Result and an ActionResult collection as outputs. CacheMetadata requires
 * display text for the three inputs, and Execute builds the argument list in input order, followed
 * by the outputs.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Management;

namespace PolicyExecutor
{
    public sealed class SQLRebuildTableIndexes : ScriptActivity
    {
        public SQLRebuildTableIndexes()
        {
            DisplayName = GVCommon.Activity_ResourceText.SQLRebuildTableIndexes_DisplayName;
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

        /// <summary>
        /// The script receives this value under the key Table, not TableName.
        /// </summary>
        [Description("The Table to Rebuild")]
        public InArgument<string> Table { get; set; }
        public string Table_DisplayArg { get; set; }
        public InArgument<object> Table_Item { get; set; }
        public string Table_ItemProp { get; set; }

        /// <summary>
        /// Collection output typed IEnumerable&lt;object&gt; both here and in its ScriptArgument
        /// entry.
        /// </summary>
        public OutArgument<IEnumerable<object>> ActionResult { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLRebuildTableIndexes_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLRebuildTableIndexes_IP_Database_Label, Database_DisplayArg);
            // Validation runs on the display text because argument values do not exist until the
            // workflow executes.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLRebuildTableIndexes_IP_Table_Label, Table_DisplayArg);
      
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Each input is evaluated from the context and its _Item object is linked by the same
            // key before the next input is read, so Server, Database and Table go into the list in
            // that order.
            scriptArguments.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Table", Table_ItemProp, typeof(string), Table.Get(context), Table.Direction.ToString(), true));
            AddLinkedOjbect("Table", Table_Item.Get(context));

            // Result precedes ActionResult in the list, the same order as in the integrity check
            // activities.
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            scriptArguments.Add(new ScriptArgument("ActionResult", typeof(IEnumerable<object>), context, ActionResult, false));
            
            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
