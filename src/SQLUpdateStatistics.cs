/*
 * Defines a workflow activity with seven string inputs that are forwarded to the ScriptActivity
 * machinery: server, database, table, index type, scan type, sample size and sample parameter. The
 * constructor sets two defaults, and CacheMetadata reports a missing server or database. Execute
 * pairs each input with its item property and linked item, then adds the integer Result and calls
 * ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;
using PolicyExecutionEngine.PolicyExecutor;
using log4net;

namespace PolicyExecutor
{
public sealed class SQLUpdateStatistics : ScriptActivity
{public SQLUpdateStatistics()
        {
            DisplayName = "SQL Update Statistics";

            // Literal strings convert implicitly to InArgument<string>, so these values apply
            // until another binding replaces them. Table, SampleSize and SampleParam get no
            // default.
            IndexType = "All";
            ScanType = "Full";
        }
        /// <summary>
        /// Each input comes as four members. Execute uses the argument, its item property name and
        /// its item; the display string is used only for Server and Database in CacheMetadata.
        /// </summary>
        public InArgument<string> Server {get;set;}
        public string Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public string Server_ItemProp { get; set; }
        public InArgument<string> Database {get;set;}
        public string Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }
        public InArgument<string> Table {get;set;}
        public string Table_DisplayArg { get; set; }
        public InArgument<object> Table_Item { get; set; }
        public string Table_ItemProp { get; set; }
        public InArgument<string> IndexType {get;set;}
        public string IndexType_DisplayArg { get; set; }
        public InArgument<object> IndexType_Item { get; set; }
        public string IndexType_ItemProp { get; set; }
        public InArgument<string> ScanType {get;set;}
        public string ScanType_DisplayArg { get; set; }
        public InArgument<object> ScanType_Item { get; set; }
        public string ScanType_ItemProp { get; set; }
        public InArgument<string> SampleSize { get; set; }
        public string SampleSize_DisplayArg { get; set; }
        public InArgument<object> SampleSize_Item { get; set; }
        public string SampleSize_ItemProp { get; set; }
        public InArgument<string> SampleParam { get; set; }
        public string SampleParam_DisplayArg { get; set; }
        public InArgument<object> SampleParam_Item { get; set; }
        public string SampleParam_ItemProp { get; set; }

        /// <summary>
        /// Only Server and Database are checked as required; the other five inputs are not checked
        /// here.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // required strings
            ValidateRequiredString(metadata, "Server", Server_DisplayArg);
            ValidateRequiredString(metadata, "Database", Database_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var arg = new List<ScriptArgument>();
            // Cleared before any argument or linked object is added for this run.
            m_dicRunParameters.Clear();

            // Every input follows the same pattern: its value, ItemProp and direction go into one
            // ScriptArgument, and its bound item is registered under the same name through
            // AddLinkedOjbect.
            arg.Add(new ScriptArgument("Server", Server_ItemProp, typeof(string), Server.Get(context), Server.Direction.ToString(), true));
            AddLinkedOjbect("Server", Server_Item.Get(context));
            arg.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));
            arg.Add(new ScriptArgument("IndexType", IndexType_ItemProp, typeof(string), IndexType.Get(context), IndexType.Direction.ToString(), true));
            AddLinkedOjbect("IndexType", IndexType_Item.Get(context));
            arg.Add(new ScriptArgument("Table", Table_ItemProp, typeof(string), Table.Get(context), Table.Direction.ToString(), true));
            AddLinkedOjbect("Table", Table_Item.Get(context));
            arg.Add(new ScriptArgument("ScanType", ScanType_ItemProp, typeof(string), ScanType.Get(context), ScanType.Direction.ToString(), true));
            AddLinkedOjbect("ScanType", ScanType_Item.Get(context));
             arg.Add(new ScriptArgument("SampleSize", SampleSize_ItemProp, typeof(string), SampleSize.Get(context), SampleSize.Direction.ToString(), true));
            AddLinkedOjbect("SampleSize", SampleSize_Item.Get(context));
            arg.Add(new ScriptArgument("SampleParam", SampleParam_ItemProp, typeof(string), SampleParam.Get(context), SampleParam.Direction.ToString(), true));
            AddLinkedOjbect("SampleParam", SampleParam_Item.Get(context));
            // The integer Result goes in after all the inputs, as in CollectADUsers, and
            // ExecuteDebug then receives the complete list.
            arg.Add(new ScriptArgument("Result", typeof(int), context, Result));

            ExecuteDebug(arg);
        }
	}
}
