/*
 * Workflow activity that sends a computer name to a script through its ScriptActivity base and
 * binds one string output for the domain FQDN plus the integer Result. No input is required at
 * validation, because CacheMetadata only calls the base.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;

using GVCommon;
using System.Security.Principal;


namespace PolicyExecutor
{
    public sealed class GetDomainFQDN : ScriptActivity
    {
        public InArgument<string> ComputerName { get; set; }
        public string ComputerName_DisplayArg { get; set; }
        public InArgument<object> ComputerName_Item { get; set; }
        public string ComputerName_ItemProp { get; set; }
        public OutArgument<string> DomainFQDN { get; set; }

        public GetDomainFQDN()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetDomainFQDN_DisplayName;
            
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("ComputerName", ComputerName_ItemProp, typeof(string), ComputerName.Get(context), ComputerName.Direction.ToString(), true));
            // The linked item is keyed "ComputerName", the same string as the script argument.
            AddLinkedOjbect("ComputerName", ComputerName_Item.Get(context));

            // Unlike the other string outputs in these activities, DomainFQDN is given an extra
            // ResultFormatterString built from "FQDN" and StringResultType.Object as a further
            // ScriptArgument parameter.
            arguments.Add(new ScriptArgument("DomainFQDN", typeof(string), context, DomainFQDN, false, new ResultFormatterString("FQDN", ResultFormatterString.StringResultType.Object)));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(arguments);
        }
    }
}
