/*
 * Looks up a database path through a script run by Execute64bit, taking an optional computer and a
 * required database. Execute clears the run parameters and adds Computer and then Database, each
 * with its item property and linked object. It binds the Path, OutPut_64, Result and Results_x64
 * outputs to the workflow context and runs the list with RunspaceType.rtNone and XML output.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class ExchangeDatabasePath : ScriptActivity
    {
        public ExchangeDatabasePath()
        {
            DisplayName = "Exchange Database Path";
        }


        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }

        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public OutArgument<string> Path { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Only Database is checked at design time; Computer may be left empty.
            ValidateRequiredString(metadata, "Database", this.Database_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Cleared before any argument is added, so each run starts with an empty
            // m_dicRunParameters.
            m_dicRunParameters.Clear();

            // Each input is added along with its item property, and its linked item is stored
            // under the same name.
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", this.Computer_Item.Get(context));

            lstArgs.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), this.Database.Get(context), this.Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", this.Database_Item.Get(context));

            lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            // Path is bound to the context by name, like the other outputs, rather than passed in
            // as a value.
            lstArgs.Add(new ScriptArgument("Path", typeof(string), context, this.Path, false));

            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            lstArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));

            // Runs with RunspaceType.rtNone, and OutputType.Xml is the format used for output.
            Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);

        }
    }
}
