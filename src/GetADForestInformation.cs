/*
 * Workflow activity with no inputs of its own that binds five string outputs about the forest,
 * plus the integer Result, before calling ExecuteDebug through its ScriptActivity base. The
 * CacheMetadata override only calls the base and adds no checks. Each output's script name is
 * exactly its property name.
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
    public sealed class GetADForestInformation : ScriptActivity
    {
        public OutArgument<string> ForestMode { get; set; }
        public OutArgument<string> RootDomain { get; set; }
        public OutArgument<string> Schema { get; set; }
        public OutArgument<string> SchemaRoleOwner { get; set; }
        public OutArgument<string> NamingRoleOwner { get; set; }

        public GetADForestInformation()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetADForestInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Clearing the inherited m_dicRunParameters is kept even with no linked items, so
            // entries from an earlier execution of this instance do not remain.
            m_dicRunParameters.Clear();

            // The outputs are added in declaration order, with Result last.
            arguments.Add(new ScriptArgument("ForestMode", typeof(string), context, ForestMode, false));
            arguments.Add(new ScriptArgument("RootDomain", typeof(string), context, RootDomain, false));
            arguments.Add(new ScriptArgument("Schema", typeof(string), context, Schema, false));
            arguments.Add(new ScriptArgument("SchemaRoleOwner", typeof(string), context, SchemaRoleOwner, false));
            arguments.Add(new ScriptArgument("NamingRoleOwner", typeof(string), context, NamingRoleOwner, false));

            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(arguments);
        }
    }
}
