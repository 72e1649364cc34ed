/*
 * Workflow activity that sends one computer identifier to a script through its ScriptActivity base
 * and binds a collection output for the connection results. It sets no DisplayName and does not
 * override CacheMetadata, so the Computer input gets no required-value check of its own.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;

using GVCommon;
using System.Security.Principal;


namespace PolicyExecutor
{
    public sealed class ConnectionObjects : ScriptActivity
    {
        public ConnectionObjects()
        {
            
        }

        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }

        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }
        public OutArgument<IEnumerable<object>> ConnectionResults { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();


            arguments.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            // The linked item is registered under "Computer", the same key as the script argument
            // above.
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            
            // The output is passed as the context and the OutArgument, typed IEnumerable<object>
            // to match the property.
            arguments.Add(new ScriptArgument("ConnectionResults", typeof(IEnumerable<object>), context, ConnectionResults, false));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(arguments);
        }
    }
}
