/*
 * Gets email addresses through a script run by Execute64bit, with an optional computer as the only
 * input. Execute clears the run parameters and adds Computer with its item property and linked
 * object. It binds OutPut_64, the EmailAddresses collection, Result and Results_x64 to the
 * workflow context and runs the list with RunspaceType.rtNone and XML output.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class GetEmailAddresses : ScriptActivity
    {
        public GetEmailAddresses()
        {
            DisplayName = "Get Email Addresses";
        }

        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> EmailAddresses { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }


        /// <summary>
        /// With no CacheMetadata override, Computer is never checked at design time and may be left
        /// empty.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Cleared so that this run does not see parameters from an earlier Execute.
            m_dicRunParameters.Clear();

            // Computer is added with Computer_ItemProp, and its linked item is registered under
            // the same name.
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", this.Computer_Item.Get(context));

            lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));

            // EmailAddresses is a collection output and is bound here with the collection type.
            lstArgs.Add(new ScriptArgument("EmailAddresses", typeof(System.Collections.Generic.IEnumerable<object>), context, EmailAddresses, false));

            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            lstArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));

            // Runs with RunspaceType.rtNone and XML output, like the other steps that use
            // Execute64bit.
            Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);

        }
    }
}
