/*
 * Workflow activity that passes a server, database and table to ExecuteDebug for an index
 * reorganisation and returns the inherited Result and an ActionResult collection. Its arguments,
 * validation and run-time list mirror those of the rebuild activity; only the resource texts for
 * the display name and labels differ.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Management;

namespace PolicyExecutor
{
    public sealed class SQLReorgTableIndexes : ScriptActivity
    {
        public SQLReorgTableIndexes()
        {
            DisplayName = GVCommon.Activity_ResourceText.SQLReorgTableIndexes_DisplayName;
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
        /// The script receives this value under the key Table.
        /// </summary>
        [Description("The Table to Rebuild")]
        public InArgument<string> Table { get; set; }
        public string Table_DisplayArg { get; set; }
        public InArgument<object> Table_Item { get; set; }
        public string Table_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> ActionResult { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Each required check passes the resource label for its input together with that
            // input's display text.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLReorgTableIndexes_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLReorgTableIndexes_IP_Database_Label, Database_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLReorgTableIndexes_IP_Table_Label, Table_DisplayArg);
      
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            // Emptied before entries are built, so nothing from a previous run of this instance
            // remains.
            m_dicRunParameters.Clear();

            // Input entries come first, each followed at once by the linked _Item object under the
            // same key; the key string is the only thing tying the two calls together.
            scriptArguments.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Table", Table_ItemProp, typeof(string), Table.Get(context), Table.Direction.ToString(), true));
            AddLinkedOjbect("Table", Table_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // ActionResult is added last, after Result, so it is the final entry ExecuteDebug
            // receives.
            scriptArguments.Add(new ScriptArgument("ActionResult", typeof(IEnumerable<object>), context, ActionResult, false));
            
            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
