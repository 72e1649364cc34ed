/*
 * Workflow activity that sends a server name and a database name to the inherited script runner
 * and exposes a DataBaseFiles output. CacheMetadata requires display text for both inputs. Execute
 * reads the inputs and registers their linked objects. It then appends the Result and
 * DataBaseFiles entries, which get the context and the OutArgument rather than a value, and calls
 * ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class GetSQLDatabaseFiles : ScriptActivity
    {
        public GetSQLDatabaseFiles()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetSQLDatabaseFiles_DisplayName;
        }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.GetSQLDatabaseFiles_IP_Server_Label)]
        public InArgument<String> Server { get; set; }
        public String Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public String Server_ItemProp { get; set; }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.GetSQLDatabaseFiles_IP_Database_Label)]
        public InArgument<String> Database { get; set; }
        public String Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public String Database_ItemProp { get; set; }

        /// <summary>
        /// Carries no GvcPropertyInfo or column declaration and has no companion members. Execute
        /// adds it only as the last output entry.
        /// </summary>
        public OutArgument<IEnumerable<object>> DataBaseFiles { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Both inputs are checked against their display text, Server first, after the base
            // registration.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetSQLDatabaseFiles_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetSQLDatabaseFiles_IP_Database_Label, Database_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // Built fresh on each run. The order is Server, Database, Result, then DataBaseFiles.
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            // Clears the inherited m_dicRunParameters before this run's arguments are gathered.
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
            parameters.Add(new ScriptArgument("DataBaseFiles", typeof(IEnumerable<object>), context, this.DataBaseFiles, false));

            // Passes the four-entry list to the inherited runner. This method writes neither
            // output directly.
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
