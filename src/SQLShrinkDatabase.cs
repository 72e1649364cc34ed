/*
 * Declares a workflow activity that takes a server, database, truncate option and target size. It
 * passes them with their linked objects to ExecuteDebug as ScriptArgument values and binds six int
 * outputs plus the inherited Result. Server and Database are required both by the RequiredArgument
 * attribute and by ValidateRequiredString at metadata time.
 */
using PolicyExecutionEngine.PolicyExecutor.ResultFormatters;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Security;

namespace PolicyExecutor
{
    public sealed class SQLShrinkDatabase : ScriptActivity
    {
        public SQLShrinkDatabase() : base()
        {
            this.DisplayName = "SQL Shrink Database";
        }
        [RequiredArgument]
        public InArgument<string> Server { get; set; }
        public string Server_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> Server_Item { get; set; }
        public string Server_ItemProp { get; set; }
        [RequiredArgument]
        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }
        /// <summary>
        /// TruncateOption and TargetSize are optional and typed as string, so this class makes no
        /// numeric check on TargetSize.
        /// </summary>
        public InArgument<string> TruncateOption  { get; set; }
        public string TruncateOption_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> TruncateOption_Item { get; set; }
        public string TruncateOption_ItemProp { get; set; }
        public InArgument<string> TargetSize { get; set; }
        public string TargetSize_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> TargetSize_Item { get; set; }
        public string TargetSize_ItemProp { get; set; }
        /// <summary>
        /// Six int outputs, each bound in Execute under the same name as its property.
        /// </summary>
        public OutArgument<int> DbId { get; set; }
        public OutArgument<int> FileID { get; set; }
        public OutArgument<int> CurrentSize { get; set; }
        public OutArgument<int> MinimumSize { get; set; }
        public OutArgument<int> UsedPages { get; set; }
        public OutArgument<int> EstimatedPages { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The _DisplayArg strings are checked here, when metadata is cached, not in Execute.
            ValidateRequiredString(metadata, "Server", Server_DisplayArg);
            ValidateRequiredString(metadata, "Database", Database_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            // Obtain the runtime value of the input arguments
            List<ScriptArgument> lstParameters = new List<ScriptArgument>();
            // Cleared first so entries from a previous execution of this instance do not carry
            // over.
            m_dicRunParameters.Clear();

            // Required Parameter: Server
            lstParameters.Add(new ScriptArgument("Server", this.Server_ItemProp, typeof(string), Server.Get(context), this.Server.Direction.ToString()));
            this.AddLinkedOjbect("Server", Server_Item.Get(context));

            // Required Parameter: Database
            lstParameters.Add(new ScriptArgument("Database", this.Database_ItemProp, typeof(string), Database.Get(context), this.Database.Direction.ToString()));
            this.AddLinkedOjbect("Database", Database_Item.Get(context));

            // TargetSize is added before TruncateOption, the reverse of the declaration order; the
            // list keeps the order in which arguments are added.
            lstParameters.Add(new ScriptArgument("TargetSize", this.TargetSize_ItemProp, typeof(string), TargetSize.Get(context), this.TargetSize.Direction.ToString()));
            this.AddLinkedOjbect("TargetSize", TargetSize_Item.Get(context));

            lstParameters.Add(new ScriptArgument("TruncateOption", this.TruncateOption_ItemProp, typeof(string), TruncateOption.Get(context), this.TruncateOption.Direction.ToString()));
            this.AddLinkedOjbect("TruncateOption", TruncateOption_Item.Get(context));

            // Result comes first among the outputs, then the six declared outputs in declaration
            // order; each gets the context, because an OutArgument can only be set through an
            // activity context.
            lstParameters.Add(new ScriptArgument("Result", typeof(int), (ActivityContext)context, this.Result, false));
            lstParameters.Add(new ScriptArgument("DbId", typeof(int), (ActivityContext)context, this.DbId, false));
            lstParameters.Add(new ScriptArgument("FileID", typeof(int), (ActivityContext)context, this.FileID, false));
            lstParameters.Add(new ScriptArgument("CurrentSize", typeof(int), (ActivityContext)context, this.CurrentSize, false));
            lstParameters.Add(new ScriptArgument("MinimumSize", typeof(int), (ActivityContext)context, this.MinimumSize, false));
            lstParameters.Add(new ScriptArgument("UsedPages", typeof(int), (ActivityContext)context, this.UsedPages, false));
            lstParameters.Add(new ScriptArgument("EstimatedPages", typeof(int), (ActivityContext)context, this.EstimatedPages, false));
            ExecuteDebug(lstParameters);
        }
    }
}
