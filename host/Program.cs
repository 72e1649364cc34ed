using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using PolicyExecutor;

namespace PolicyHost
{
    /// <summary>
    /// Runs one policy file as the agent does: builds the Policy, the PowerShell host and
    /// runspace, the results handler and script events, loads the policy's workflow and runs it,
    /// then prints each step's result and the policy's output parameters.
    /// Usage: PolicyHost policy.amp [start-parameters.xml] [user password domain]
    /// Exit code: 0 all steps succeeded, 1 a step failed, 2 the policy could not run.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: PolicyHost policy.amp [start-parameters.xml] [user password domain]");
                return 2;
            }
            // The script catalogue and the scripts' values are in the English (en-US) form.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                return Run(File.ReadAllText(args[0]), args.Length > 1 && args[1].Length > 0 ? File.ReadAllText(args[1]) : null,
                    args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null, args.Length > 4 ? args[4] : null);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("The policy could not run: " + e.Message);
                return 2;
            }
        }

        private static int Run(string amp, string startParameters, string user, string password, string domain)
        {
            string policyId = XDocument.Parse(amp).Root.Attribute("ID").Value;
            var policy = new Policy(policyId, startParameters, amp, Guid.NewGuid().ToString(), null) { UserName = user, Password = password, Domain = domain, StartTime = DateTime.Now };
            return Run(policy, startParameters, out _);
        }

        /// <summary>
        /// Runs a Policy built by the caller (its start parameters already applied) and prints its
        /// results; policyResults holds each step's result. Returns the exit code.
        /// </summary>
        public static int Run(Policy policy, string startParameters, out PolicyResults policyResults)
        {
            var outputParameters = new Policy(policy.Amp);
            policy.LinkedOutputParms = outputParameters.LinkedOutputParms;
            policy.ValueOutputParms = outputParameters.ValueOutputParms;

            var host = new AgentHost();
            InteractiveProxy.Initialize(policy.Amp, policy.UserName, policy.Password, policy.Domain, host);
            if (startParameters != null)
                InteractiveProxy.StartObjParameters.SetParameters(policy.PolicyID, startParameters);
            InteractiveProxy.OnResultsReady += WriteMessage;
            var scriptEvents = new ScriptEvents();
            var resultsHandler = new ResultsHandler { Policy = policy };
            policyResults = new PolicyResults();
            InteractiveProxy.ResultsHandler = resultsHandler;
            InteractiveProxy.PolicyResultsHandler = policyResults;

            try
            {
                ExecutePolicy.Run(policy, host, scriptEvents, resultsHandler);
            }
            finally
            {
                InteractiveProxy.OnResultsReady -= WriteMessage;
            }
            policy.EndTime = DateTime.Now;

            Console.WriteLine();
            Console.Write(policyResults.ToTextDetailed());
            Console.Write(policy.WriteOutputParameters());
            return policyResults.GetErrorCount() > 0 || scriptEvents.Exceptions > 0 ? 1 : 0;
        }

        private static void WriteMessage(string color, string text)
        {
            Console.WriteLine(text);
        }
    }
}
