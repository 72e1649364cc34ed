/*
 * Workflow activity that sends a site name and a computer identifier to a script through its
 * ScriptActivity base, with only the integer Result bound as output. Both inputs are required when
 * the workflow is validated, and their literal labels match the script argument names. Execute
 * adds each input with its linked item and calls ExecuteDebug.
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
    public sealed class GetADSite : ScriptActivity
    {
        public InArgument<string> Site { get; set; }
        public string Site_DisplayArg { get; set; }
        public InArgument<object> Site_Item { get; set; }
        public string Site_ItemProp { get; set; }
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public GetADSite()
        {
            // The display name here is a literal string, not resource text.
            this.DisplayName = "Get AD Site";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Site", Site_DisplayArg);
            // Computer is checked after Site, and both use literal labels rather than resource
            // strings.
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Site", Site_ItemProp, typeof(string), Site.Get(context), Site.Direction.ToString(), true));
            AddLinkedOjbect("Site", Site_Item.Get(context));

            arguments.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            // Result is the only output, so this activity binds no site data back to the workflow.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(arguments);
        }
    }
}
