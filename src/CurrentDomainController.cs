/*
 * Workflow activity that sends one computer identifier to a script through its ScriptActivity base
 * and binds eight string outputs about a domain controller, plus the integer Result. Each output's
 * ScriptArgument name is the same as its property name, so the pairing between the two rests on
 * those strings. It sets no DisplayName and does not override CacheMetadata.
 */
using System.Net;
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;

using GVCommon;
using System.Security.Principal;


namespace PolicyExecutor
{
    public sealed class CurrentDomainController : ScriptActivity
    {
        public CurrentDomainController()
        {
            
        }

        /// <summary>
        /// Computer follows the four-property input pattern, but Computer_DisplayArg is never read
        /// in this class because no validation is done here.
        /// </summary>
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }

        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }
        public OutArgument<string> Name { get; set; }
        public OutArgument<string> IPAddress { get; set; }
        public OutArgument<string> SiteName { get; set; }
        public OutArgument<string> OSVersion { get; set; }
        public OutArgument<string> Domain { get; set; }
        public OutArgument<string> Forest { get; set; }
        public OutArgument<string> Roles { get; set; }
        public OutArgument<string> Partitions { get; set; }


        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            // The linked item uses the key "Computer", which matches the script argument added
            // just above.
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            
            // All eight outputs are typed string, Roles and Partitions included. None of them is
            // an IEnumerable<object> like the collection outputs in other activities.
            arguments.Add(new ScriptArgument("Name", typeof(string), context, Name, false));
            arguments.Add(new ScriptArgument("IPAddress", typeof(string), context, IPAddress, false));
            arguments.Add(new ScriptArgument("SiteName", typeof(string), context, SiteName, false));
            arguments.Add(new ScriptArgument("OSVersion", typeof(string), context, OSVersion, false));
            arguments.Add(new ScriptArgument("Domain", typeof(string), context, Domain, false));
            arguments.Add(new ScriptArgument("Forest", typeof(string), context, Forest, false));
            arguments.Add(new ScriptArgument("Roles", typeof(string), context, Roles, false));
            arguments.Add(new ScriptArgument("Partitions", typeof(string), context, Partitions, false));

            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(arguments);
        }
    }
}
