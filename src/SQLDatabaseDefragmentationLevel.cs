/*
 * Workflow activity that asks the inherited script runner for index fragmentation statistics of a
 * database, optionally narrowed by table. CacheMetadata requires display text for Server and
 * Database but not Table. Execute reads the three inputs and registers their linked objects. It
 * appends the Result and IndexDefragList output entries and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class SQLDatabaseDefragmentationLevel : ScriptActivity
    {
        public SQLDatabaseDefragmentationLevel()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.SQLDatabaseDefragmentationLevel_DisplayName;
        }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.SQLDatabaseDefragmentationLevel_IP_Server_Label)]
        public InArgument<String> Server { get; set; }
        public String Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public String Server_ItemProp { get; set; }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.SQLDatabaseDefragmentationLevel_IP_Database_Label)]
        public InArgument<String> Database { get; set; }
        public String Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public String Database_ItemProp { get; set; }

        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.SQLDatabaseDefragmentationLevel_IP_Table_Label)]
        public InArgument<String> Table { get; set; }
        /// <summary>
        /// Table is not part of CacheMetadata's checks. In Execute its ScriptArgument ends with
        /// false where Server and Database pass true.
        /// </summary>
        public String Table_DisplayArg { get; set; }
        public InArgument<object> Table_Item { get; set; }
        public String Table_ItemProp { get; set; }

        /// <summary>
        /// The two MultipleOutput attributes together declare nine columns. The first declares
        /// five, from SchemaName to Partition, and the second declares four, from
        /// FragmentationPercent to CompressedPages.
        /// </summary>
        [Description("The Defragmentation Level Statistics.")]
        [GVCommon.MultipleOutput("SchemaName", "String",
                                    "ObjectName", "String",
                                    "IndexName", "String",
                                    "IndexType", "String",
                                    "Partition", "Int")]
        [GVCommon.MultipleOutput("FragmentationPercent", "Decimal",
                                    "PageCount", "Long",
                                    "AverageRowSize", "Decimal",
                                    "CompressedPages", "Long")]
        public OutArgument<IEnumerable<object>> IndexDefragList { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Both Server and Database are checked, in that order, after the base registration.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLDatabaseDefragmentationLevel_IP_Server_Label, Server_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SQLDatabaseDefragmentationLevel_IP_Database_Label, Database_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // Built fresh on each run. The order is Server, Database, Table, Result, then
            // IndexDefragList.
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            // Clears the inherited m_dicRunParameters before this run's arguments are gathered.
            m_dicRunParameters.Clear();

            // Server
            parameters.Add(new ScriptArgument("Server", Server_ItemProp, typeof(String), Server.Get(context), this.Server.Direction.ToString(), true));
            this.AddLinkedOjbect("Server", Server_Item.Get(context));

            // Database
            parameters.Add(new ScriptArgument("Database", Database_ItemProp, typeof(String), Database.Get(context), this.Database.Direction.ToString(), true));
            this.AddLinkedOjbect("Database", Database_Item.Get(context));

            // Table
            parameters.Add(new ScriptArgument("Table", Table_ItemProp, typeof(String), Table.Get(context), this.Table.Direction.ToString(), false));
            // The linked object is registered even though Table's ScriptArgument uses false as its
            // final flag.
            this.AddLinkedOjbect("Table", Table_Item.Get(context));

            // Standard Result
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Standard Output Parameter
            parameters.Add(new ScriptArgument("IndexDefragList", typeof(IEnumerable<object>), context, this.IndexDefragList, false));
		
            // Passes all five entries to the inherited runner. Neither output is set here.
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
