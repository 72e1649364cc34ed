/*
 * Workflow activity that names a server and a database for an integrity check and hands them, with
 * the inherited Result and an ActionResult collection, to ExecuteDebug. CacheMetadata requires
 * display text for both inputs; Execute evaluates each input, registers its bound item object
 * under the same key, and then adds the two outputs.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Management;

namespace PolicyExecutor
{
    public sealed class SQLIntegrityCheckDB : ScriptActivity
    {
        public SQLIntegrityCheckDB()
        {
            DisplayName = GVCommon.Activity_ResourceText.SQLIntegrityCheckDB_DisplayName;
        }

        // Input parameters
        [Description("Database Host Server the GenericValetAgent will PING and the SQL Server on that host will be used.")]
        public InArgument<string> Server { get; set; }
        public string Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public string Server_ItemProp { get; set; }

        [Description("The Database to DBCC CHECK DB")]
        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }

        /// <summary>
        /// Registered with typeof(IEnumerable&lt;object&gt;), the same T as the property, so the
        /// script's result collection holds elements typed only as object.
        /// </summary>
        public OutArgument<IEnumerable<object>> ActionResult { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Validation checks the display text of each binding rather than the evaluated value,
            // which only exists once the workflow runs.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckDB_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckDB_IP_Database_Label, Database_DisplayArg);
      
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Server and Database each get an input entry followed by AddLinkedOjbect with the
            // matching key; the Server_Item value is also evaluated from the context here.
            scriptArguments.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            scriptArguments.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            scriptArguments.Add(new ScriptArgument("ActionResult", typeof(IEnumerable<object>), context, ActionResult, false));
            
            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
