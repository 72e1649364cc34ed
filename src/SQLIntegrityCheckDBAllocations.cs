/*
 * Workflow activity that carries a server and database name into ExecuteDebug for an allocation
 * check and returns an inherited Result code and an ActionResult collection of objects. Its flow
 * is two design-time checks on display text, then at run time one input entry and one linked
 * object per argument, then the two output entries.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Data.SqlClient;

namespace PolicyExecutor
{
    public sealed class SQLIntegrityCheckDBAllocations : ScriptActivity
    {
        public SQLIntegrityCheckDBAllocations()
        {
            DisplayName = GVCommon.Activity_ResourceText.SQLIntegrityCheckDBAllocations_DisplayName;
        }

        // Input parameters
        [Description("Database Host Server the GenericValetAgent will PING and the SQL Server on that host will be used.")]
        public InArgument<string> Server { get; set; }
        public string Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public string Server_ItemProp { get; set; }

        [Description("The Database to verify.")]
        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }

        /// <summary>
        /// ActionResult is typed IEnumerable&lt;object&gt; in both the property and its entry;
        /// changing one without the other leaves the two declared types disagreeing.
        /// </summary>
        public OutArgument<IEnumerable<object>> ActionResult { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckDBAllocations_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckDBAllocations_IP_Database_Label, Database_DisplayArg);
      
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            // Emptied first, so only entries from this run are present.
            m_dicRunParameters.Clear();

            scriptArguments.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            // The value, the item property name and the direction text all come from the Database
            // argument, and its _Item partner is registered under the same key right after.
            scriptArguments.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            scriptArguments.Add(new ScriptArgument("ActionResult", typeof(IEnumerable<object>), context, ActionResult, false));
            
            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
