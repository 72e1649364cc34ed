using System;
using System.Activities;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;
using System.Xml.Linq;
using PolicyExecutionEngine;
using PolicyExecutionEngine.DataProvider;

namespace PolicyExecutor
{
    /// <summary>
    /// Runs another policy by its id, as a remedy: the policy comes from the data provider, takes
    /// the given parameters as start parameters and runs to its end on the caller's host and
    /// handlers, in a runspace of its own.
    /// </summary>
    public static class ExecutePolicy
    {
        public static void Execute(PSHost host, IScriptEvents scriptEvents, IResultsHandler resultsHandler, string policyId, List<PolicyParameter> parameters)
        {
            string amp = null;
            if (DataProviderFactory.GetDataProvider().GetPolicy(policyId, ref amp) != 0)
                throw new PolicyNotFoundException("Policy " + policyId + " could not be loaded");

            string startParameters = parameters.Count == 0 ? null : new XElement("xml", new XElement("Parameters",
                parameters.Select(p => new XElement("Parameter", new XAttribute("ParameterName", p.Name), new XAttribute("Value", p.Value ?? string.Empty))))).ToString();
            Run(new Policy(policyId, startParameters, amp, Guid.NewGuid().ToString(), null), host, scriptEvents, resultsHandler);
        }

        /// <summary>
        /// Loads the policy's workflow (its &lt;Activity&gt; element) and runs it to its end in a
        /// runspace of its own, handing it the runtime as RunPolicy does.
        /// </summary>
        public static void Run(Policy policy, PSHost host, IScriptEvents scriptEvents, IResultsHandler resultsHandler)
        {
            using (Runspace runspace = RunspaceFactory.CreateRunspace(host))
            {
                runspace.Open();
                XNamespace ns = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
                XDocument doc = XDocument.Parse(policy.Amp);
                var workflow = (DynamicActivity)ActivityXamlServices.Load(doc.Root.Element(ns + "Activity").CreateReader());
                foreach (string name in new[] { "PSHost", "ResHandler", "ScriptEvents", "Policy", "Runspace" })
                    workflow.Properties.Add(new DynamicActivityProperty { Name = name, Type = typeof(InArgument<Object>) });
                new WorkflowInvoker(workflow).Invoke(new Dictionary<string, object>
                {
                    { "PolicyGUID", doc.Root.Attribute("ID").Value }, { "PSHost", host }, { "ResHandler", resultsHandler },
                    { "ScriptEvents", scriptEvents }, { "Policy", policy }, { "Runspace", runspace }
                });
            }
        }
    }
}
