/*
 * Workflow activity that asks the inherited script runner for a catalog integrity check on one
 * database. CacheMetadata requires display text for both Server and Database. Execute reads both
 * inputs and registers their linked objects. It appends the Result and ActionResult output entries
 * and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class SQLIntegrityCheckCatalog : ScriptActivity
    {
        public SQLIntegrityCheckCatalog()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.SQLIntegrityCheckCatalog_DisplayName;
        }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.SQLIntegrityCheckCatalog_IP_Server_Label)]
        public InArgument<String> Server { get; set; }
        public String Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public String Server_ItemProp { get; set; }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.SQLIntegrityCheckCatalog_IP_Database_Label)]
        public InArgument<String> Database { get; set; }
        public String Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public String Database_ItemProp { get; set; }

        /// <summary>
        /// Declares six columns. The column named Result is separate from the inherited Result
        /// argument, which Execute adds as its own entry.
        /// </summary>
        [Description("The Catalog Integrity Check Result.")]
        [GVCommon.MultipleOutput("Result", "String",
                                    "Message", "String",
                                    "ObjectId", "Int",
                                    "IndexId", "Int",
                                    "PartitionId", "BigInt",
                                    "AllocUnitId", "BigInt")]
        public OutArgument<IEnumerable<object>> ActionResult { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Both inputs are checked, Server first, after the base registration.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckCatalog_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLIntegrityCheckCatalog_IP_Database_Label, Database_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // Rebuilt on each run. The order is Server, Database, Result, then ActionResult.
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            // Clears the inherited m_dicRunParameters so this run starts without entries from an
            // earlier one.
            m_dicRunParameters.Clear();

            // Server
            parameters.Add(new ScriptArgument("Server", Server_ItemProp, typeof(String), Server.Get(context), this.Server.Direction.ToString(), true));
            this.AddLinkedOjbect("Server", Server_Item.Get(context));

            // Database
            parameters.Add(new ScriptArgument("Database", Database_ItemProp, typeof(String), Database.Get(context), this.Database.Direction.ToString(), true));
            this.AddLinkedOjbect("Database", Database_Item.Get(context));

            // Standard Result
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Standard Output Parameter
            parameters.Add(new ScriptArgument("ActionResult", typeof(IEnumerable<object>), context, this.ActionResult, false));

            // The two output entries get the context and their arguments rather than values. This
            // method sets neither one itself.
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
