/*
 * Declares a workflow activity with the same inputs and outputs as SQLShrinkDatabase plus an
 * optional FileName, all sent to ExecuteDebug as an ordered ScriptArgument list. Server and
 * Database are required both by attribute and by ValidateRequiredString on their display strings.
 * The other three inputs are optional strings. Six int outputs and the inherited Result are bound
 * through the context so the run can assign them.
 */
using PolicyExecutionEngine.PolicyExecutor.ResultFormatters;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Security;

namespace PolicyExecutor
{
    public sealed class SQLShrinkDatabaseFile : ScriptActivity
    {
        public SQLShrinkDatabaseFile() : base()
        {
            this.DisplayName = "SQL Shrink Database File";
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
        public InArgument<string> TruncateOption  { get; set; }
        public string TruncateOption_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> TruncateOption_Item { get; set; }
        public string TruncateOption_ItemProp { get; set; }
        /// <summary>
        /// FileName is the only input beyond those of SQLShrinkDatabase; its _DisplayArg, _Item and
        /// _ItemProp members follow the same pattern as the others.
        /// </summary>
        public InArgument<string> FileName { get; set; }
        public string FileName_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> FileName_Item { get; set; }
        public string FileName_ItemProp { get; set; }
        public InArgument<string> TargetSize { get; set; }
        public string TargetSize_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> TargetSize_Item { get; set; }
        public string TargetSize_ItemProp { get; set; }
        /// <summary>
        /// Output names match the property names exactly and are used as the argument names in
        /// Execute.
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
            // Both required inputs are checked through ValidateRequiredString with their display
            // strings; FileName, TargetSize and TruncateOption are not checked.
            ValidateRequiredString(metadata, "Server", Server_DisplayArg);
            ValidateRequiredString(metadata, "Database", Database_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            // Obtain the runtime value of the input arguments
            List<ScriptArgument> lstParameters = new List<ScriptArgument>();
            // Cleared first so run parameters from an earlier execution of this instance are not
            // reused.
            m_dicRunParameters.Clear();

            // Required Parameter: Server
            lstParameters.Add(new ScriptArgument("Server", this.Server_ItemProp, typeof(string), Server.Get(context), this.Server.Direction.ToString()));
            // Each input's linked object is registered under the same name as its ScriptArgument.
            this.AddLinkedOjbect("Server", Server_Item.Get(context));

            // Required Parameter: Database
            lstParameters.Add(new ScriptArgument("Database", this.Database_ItemProp, typeof(string), Database.Get(context), this.Database.Direction.ToString()));
            this.AddLinkedOjbect("Database", Database_Item.Get(context));

            lstParameters.Add(new ScriptArgument("TargetSize", this.TargetSize_ItemProp, typeof(string), TargetSize.Get(context), this.TargetSize.Direction.ToString()));
            this.AddLinkedOjbect("TargetSize", TargetSize_Item.Get(context));

            // Inputs are added as Server, Database, TargetSize, FileName, TruncateOption, which
            // differs from the declaration order.
            lstParameters.Add(new ScriptArgument("FileName", this.FileName_ItemProp, typeof(string), FileName.Get(context), this.FileName.Direction.ToString()));
            this.AddLinkedOjbect("FileName", FileName_Item.Get(context));

            lstParameters.Add(new ScriptArgument("TruncateOption", this.TruncateOption_ItemProp, typeof(string), TruncateOption.Get(context), this.TruncateOption.Direction.ToString()));
            this.AddLinkedOjbect("TruncateOption", TruncateOption_Item.Get(context));

            // Outputs follow the inputs, Result first; each passes the OutArgument with the
            // context, because an OutArgument can only be assigned through an activity context.
            lstParameters.Add(new ScriptArgument("Result", typeof(int), (ActivityContext)context, this.Result, false));
            lstParameters.Add(new ScriptArgument("DbId", typeof(int), (ActivityContext)context, this.DbId, false));
            lstParameters.Add(new ScriptArgument("FileID", typeof(int), (ActivityContext)context, this.FileID, false));
            lstParameters.Add(new ScriptArgument("CurrentSize", typeof(int), (ActivityContext)context, this.CurrentSize, false));
            lstParameters.Add(new ScriptArgument("MinimumSize", typeof(int), (ActivityContext)context, this.MinimumSize, false));
            lstParameters.Add(new ScriptArgument("UsedPages", typeof(int), (ActivityContext)context, this.UsedPages, false));
            lstParameters.Add(new ScriptArgument("EstimatedPages", typeof(int), (ActivityContext)context, this.EstimatedPages, false));
            // The complete list is passed to the base class in one call.
            ExecuteDebug(lstParameters);
        }
    }
}
