/*
 * Sends a database and a mount/dismount choice to a script through Execute64bit and returns its
 * text output, status code and result collection. Execute first adds the inputs, pairing Database
 * with its item property and linked object. It then binds the three outputs to the workflow
 * context and runs with RunspaceType.rtNone and XML output.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class ExchangeDatabaseMountDismount : ScriptActivity
    {
        public ExchangeDatabaseMountDismount()
        {
            DisplayName = "Exchange Database Mount Dismount";
        }

        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }
        /// <summary>
        /// The workflow must bind MountDismount because of this attribute. Database is validated
        /// only through its display text.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> MountDismount { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, "Database", this.Database_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Cleared so that this run starts without parameters left from a previous Execute.
            m_dicRunParameters.Clear();

            // The input name "Database" is used both here and for the linked object registered
            // just below.
            lstArgs.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), this.Database.Get(context), this.Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", this.Database_Item.Get(context));

            lstArgs.Add(new ScriptArgument("MountDismount", typeof(string), this.MountDismount.Get(context), this.MountDismount.Direction.ToString(), true));

            lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));

            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            lstArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));

            // Output arguments are registered with the context so that values can be written back
            // to the workflow.
            Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
