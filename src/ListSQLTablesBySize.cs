/*
 * Declares a workflow activity that puts a server, a database and a count into an ordered list of
 * ScriptArgument values, each with its linked object, and hands that list to ExecuteDebug from the
 * ScriptActivity base. Inputs are read from the NativeActivityContext at run time. TableList and
 * Result are added as output bindings together with the context, not as values.
 */
using PolicyExecutionEngine.PolicyExecutor.ResultFormatters;
using PolicyExecutor;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Validation;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace PolicyExecutor
{
    public sealed class ListSQLTablesBySize : ScriptActivity
    {
        /// <summary>
        /// Each input comes as a group of four members: the InArgument itself, a _DisplayArg string
        /// checked at design time, an _Item object argument passed to AddLinkedOjbect, and an
        /// _ItemProp string that goes into the ScriptArgument.
        /// </summary>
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
        public InArgument<double> Count { get; set; }
        public string Count_DisplayArg { get; set; } //used to check validation on cache metadata
        public InArgument<object> Count_Item { get; set; }
        public string Count_ItemProp { get; set; }
        public OutArgument<IEnumerable<object>> TableList { get; set; }
        public ListSQLTablesBySize() : base()
        {
            this.DisplayName = "List SQL Tables By Size";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only Server goes through ValidateRequiredString here, using Server_DisplayArg;
            // Database relies on its RequiredArgument attribute alone.
            ValidateRequiredString(metadata, "Server", Server_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            // Obtain the runtime value of the input arguments
            List<ScriptArgument> lstParameters = new List<ScriptArgument>();
            // Emptied first so run parameters from an earlier execution of this same activity
            // instance do not remain.
            m_dicRunParameters.Clear();

            // Required Parameter: Server
            lstParameters.Add(new ScriptArgument("Server", this.Server_ItemProp, typeof(string), Server.Get(context), this.Server.Direction.ToString()));
            this.AddLinkedOjbect("Server", Server_Item.Get(context));

            // Required Parameter: Database
            lstParameters.Add(new ScriptArgument("Database", this.Database_ItemProp, typeof(string), Database.Get(context), this.Database.Direction.ToString()));
            this.AddLinkedOjbect("Database", Database_Item.Get(context));

            // Count is read as a double and declared with typeof(double), so the declared type
            // matches the value.
            lstParameters.Add(new ScriptArgument("Count", this.Count_ItemProp, typeof(double), Count.Get(context), this.Count.Direction.ToString()));
            this.AddLinkedOjbect("Count", Count_Item.Get(context));

            // AssemblyName is a base-class argument, not one of this activity's own inputs, and is
            // added after the three inputs with the extra true, false flags.
            lstParameters.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), this.AssemblyName.Direction.ToString(), true, false));
            lstParameters.Add(new ScriptArgument("Result", typeof(int), (ActivityContext)context, this.Result, false));
            // Outputs pass the context and the OutArgument itself, because an OutArgument can only
            // be assigned through an activity context.
            lstParameters.Add(new ScriptArgument("TableList", typeof(IEnumerable<object>), (ActivityContext)context, this.TableList, false));
            ExecuteDebug(lstParameters);
        }
    }
}
