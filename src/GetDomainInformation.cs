/*
 * Workflow activity with no inputs of its own that binds seven string outputs about a domain, plus
 * the integer Result, then calls ExecuteDebug through its ScriptActivity base. CacheMetadata adds
 * no checks beyond the base. Every output's script name equals its property name, and the outputs
 * are added in declaration order with Result last.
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
    public sealed class GetDomainInformation : ScriptActivity
    {
        public OutArgument<string> HostName { get; set; }
        public OutArgument<string> DomainName { get; set; }
        public OutArgument<string> ForestName { get; set; }
        public OutArgument<string> DomainMode { get; set; }
        public OutArgument<string> DomainPDCRoleOwner { get; set; }
        public OutArgument<string> DomainRIDRoleOwner { get; set; }
        public OutArgument<string> DomainInfrastructureRoleOwner { get; set; }

        public GetDomainInformation()
        {
            // The display name comes from resource text, like most activities here.
            this.DisplayName = GVCommon.Activity_ResourceText.GetDomainInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // All seven outputs are typed string, so each role-owner value is bound as a single
            // string rather than as an object or collection.
            arguments.Add(new ScriptArgument("HostName", typeof(string), context, HostName, false));
            arguments.Add(new ScriptArgument("DomainName", typeof(string), context, DomainName, false));
            arguments.Add(new ScriptArgument("ForestName", typeof(string), context, ForestName, false));
            arguments.Add(new ScriptArgument("DomainMode", typeof(string), context, DomainMode, false));
            arguments.Add(new ScriptArgument("DomainPDCRoleOwner", typeof(string), context, DomainPDCRoleOwner, false));
            arguments.Add(new ScriptArgument("DomainRIDRoleOwner", typeof(string), context, DomainRIDRoleOwner, false));
            arguments.Add(new ScriptArgument("DomainInfrastructureRoleOwner", typeof(string), context, DomainInfrastructureRoleOwner, false));

            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(arguments);
        }
    }
}
