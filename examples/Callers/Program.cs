using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GVCommon;
using PolicyExecutionEngine;
using PolicyExecutionEngine.Repository;
using PolicyExecutionEngine.ResultsCache;
using PolicyExecutor;
using PolicyHost;

namespace Callers
{
    /// <summary>
    /// The engine's other callers, as they call it: the policy designer running catalogue steps
    /// one at a time (interactive run), and the agent running a policy for one of its schedules
    /// and handing each run's results to the results cache.
    /// Usage: Callers folder [scheduled.amp]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "callers-demo");
            Interactive(folder);
            Scheduled(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "ScheduledAudit.amp"), Guid.NewGuid());
            return 0;
        }

        /// <summary>
        /// Counts the .txt files of the folder, then creates "count-&lt;that number&gt;.txt" in it,
        /// reading the first step's result through GetResult; ends the session with its output
        /// file. Returns the output file's path.
        /// </summary>
        public static string Interactive(string folder)
        {
            Directory.CreateDirectory(folder);
            string amp = "<Policy ID=\"" + Guid.NewGuid() + "\" Name=\"Interactive\" Version=\"1.6.0.0\"><Object Data=\"&lt;xml&gt;&lt;Parameters&gt;"
                + "&lt;Parameter ParameterName=&quot;OutputFileName&quot; Value=&quot;interactive-" + Guid.NewGuid().ToString("N") + "&quot; /&gt;&lt;/Parameters&gt;&lt;/xml&gt;\" /></Policy>";
            InteractiveProxy.Initialize(amp, null, null, null, new AgentHost());
            InteractiveProxy.ResultsHandler = new ResultsHandler();
            InteractiveProxy.PolicyResultsHandler = new PolicyResults();
            InteractiveProxy.OnResultsReady += Write;
            InteractiveProxy.OnException += WriteException;
            try
            {
                Step("FolderFileCount", new ScriptArgument("Folder", typeof(string), folder, "In", true),
                    new ScriptArgument("Filter", typeof(string), "*.txt", "In", true), new ScriptArgument("Recurse", typeof(string), "False", "In", true),
                    new ScriptArgument("FileCount", typeof(int), "Count", "Out", false), new ScriptArgument("Result", typeof(int), "CountResult", "Out", false));
                string count = InteractiveProxy.GetResult("Count");
                Step("CreateFile", new ScriptArgument("FileName", typeof(string), Path.Combine(folder, "count-" + count + ".txt"), "In", true),
                    new ScriptArgument("Overwrite", typeof(string), "True", "In", true), new ScriptArgument("Result", typeof(int), "CreateResult", "Out", false));
            }
            finally
            {
                InteractiveProxy.OnResultsReady -= Write;
                InteractiveProxy.OnException -= WriteException;
            }
            InteractiveProxy.End(null, InteractiveProxy.OutputStyle.FILE);
            string output = Path.Combine(FileUtils.LogPath, InteractiveProxy.StartObjParameters.Value("OutputFileName") + ".xml");
            Console.WriteLine("Output file: " + output);
            return output;
        }

        private static void Step(string typeName, params ScriptArgument[] arguments)
        {
            var args = new List<ScriptArgument>(arguments)
            {
                new ScriptArgument { Name = "PolicyName", Value = "Interactive" },
                new ScriptArgument { Name = "PolicyId", Value = InteractiveProxy.StartObjParameters.PolicyGUID },
                new ScriptArgument { Name = "ScriptActivityType", Value = typeName },
                new ScriptArgument { Name = "ScheduleId", Value = string.Empty }
            };
            InteractiveProxy.CurrentObj = new ScriptObject(typeName, XmlScriptRepository.DisplayName(typeName), args, InteractiveProxy.StartObjParameters);
            InteractiveProxy.Run(new Dictionary<string, object>());
        }

        /// <summary>
        /// Runs the policy twice for one schedule: each run takes the schedule's LastRun from
        /// ListSchedule.xml (so its event steps harvest what came after the previous run's start),
        /// stamps the new start there, keeps its state in the ResultsStore and hands its results to
        /// the results cache. Returns each run's results (XML).
        /// </summary>
        public static List<string> Scheduled(string ampPath, Guid scheduleId)
        {
            string amp = File.ReadAllText(ampPath);
            string policyId = XDocument.Parse(amp).Root.Attribute("ID").Value;
            Directory.CreateDirectory(PrileFenConfiguration.AppDataDirectory);
            ScheduledPolicies.SaveXml(Encoding.UTF8.GetBytes(new XElement("ArrayOfSchedule", new XElement("Schedule",
                new XElement("PolicyScheduleId", scheduleId), new XElement("PolicyId", policyId), new XElement("LastRun"))).ToString()));
            var runs = new List<string>();
            for (int run = 1; run <= 2; run++)
            {
                string lastRun = XDocument.Parse(ScheduledPolicies.GetXml()).Descendants("Schedule")
                    .First(s => (string)s.Element("PolicyScheduleId") == scheduleId.ToString()).Element("LastRun").Value;
                Console.WriteLine("Run " + run + " of schedule " + scheduleId + ", last run: " + (lastRun == string.Empty ? "never" : lastRun));
                string startParameters = "<xml><Parameters><Parameter ParameterName=\"Message\" Value=\"run " + run + "\" /></Parameters></xml>";
                var policy = new Policy(policyId, startParameters, amp, Guid.NewGuid().ToString(), scheduleId) { LastRun = lastRun, StartTime = DateTime.Now };
                ResultsStore.Add(policy.PolicyInstanceID, policy);
                ResultsStore.AddSchedule(scheduleId.ToString(), policy);
                ResultsStore.SetStartTime(policy.PolicyInstanceID);
                ResultsStore.UpdateStatus(policy.PolicyInstanceID, PolicyStatus.EXECUTING);
                ScheduledPolicies.UpdateLastRanTime(scheduleId);

                int exitCode = PolicyHost.Program.Run(policy, startParameters, out PolicyResults results);
                string xml = results.ToXml(policy.PolicyName);
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                ResultsStore.SetEndTime(policy.PolicyInstanceID);
                ResultsStore.SetResults(policy.PolicyInstanceID, xml);
                ResultsStore.SetExitCode(policy.PolicyInstanceID, exitCode);
                ResultsStore.UpdateStatus(policy.PolicyInstanceID, PolicyStatus.DONE);
                Console.WriteLine("Status " + ResultsStore.GetStatus(policy.PolicyInstanceID) + ", exit code " + exitCode + ", "
                    + ResultsStore.GetStartTime(policy.PolicyInstanceID) + " - " + ResultsStore.GetEndTime(policy.PolicyInstanceID));
                CacheResults(xml, policy);
                runs.Add(ResultsStore.GetResults(policy.PolicyInstanceID));
            }
            ScheduledPolicies.DeleteSchedule();
            return runs;
        }

        /// <summary>
        /// Hands a run's results to the results cache and prints the differences from the last
        /// run it returns; the handlers that have results save them as the latest.
        /// </summary>
        public static string CacheResults(string xml, Policy policy)
        {
            var handlers = new List<BaseCacheHandler>();
            string differences = null;
            try
            {
                Cache.ProcessResults(XElement.Parse(xml), ref handlers, ref differences, policy);
                foreach (var handler in handlers)
                    Cache.SaveLatestResults(handler, policy.StartTime);
                Console.WriteLine("Changes since the last run: " + differences);
            }
            catch (Exception e)
            {
                // The cache folder is named by the device id in the registry (Windows only).
                Console.WriteLine("The results cache could not be used: " + e.Message);
            }
            return differences;
        }

        private static void Write(string color, string text)
        {
            Console.Write(text);
        }

        private static void WriteException(object e)
        {
            Console.WriteLine("Exception: " + e);
        }
    }
}
