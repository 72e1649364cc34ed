using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using PolicyExecutionEngine.ResultsCache;
using PolicyExecutor;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>The engine's other callers, through the example program (examples/Callers) as it calls the engine.</summary>
    public class CallersTests
    {
        public CallersTests()
        {
            // As the program's Main and the start program do.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
            _ = PolicyRunner.RepoRoot;
        }

        [Fact]
        public void InteractiveStepReadsTheFirstStepsResultAndTheSessionEndsWithItsOutputFile()
        {
            string folder = PolicyRunner.TempFolder();
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "b");

            string output = Callers.Program.Interactive(folder);

            Assert.True(File.Exists(Path.Combine(folder, "count-2.txt")));
            Assert.True(File.Exists(output));
        }

        /// <summary>
        /// A designer step whose linked input comes null fails in PowerShell's parameter binding:
        /// that error is reported, and no second one after it.
        /// </summary>
        [Fact]
        public void InteractiveStepWithANullLinkedInputReportsOnlyItsOwnError()
        {
            var args = new System.Collections.Generic.List<ScriptArgument> { new ScriptArgument("Count", typeof(int), "Count", "Out", false) };
            string errorMessage = string.Empty;
            TextWriter stderr = Console.Error;
            var errors = new StringWriter();
            Console.SetError(errors);
            try
            {
                PipelineEngine.Execute("$_A_Count = 1", "A", ref args, new PolicyHost.AgentHost(), null, null, null, false, false, ExecutionEngineEnums.RunspaceType.rtNone);
                PipelineEngine.ExecuteSubsequent("$_B_Count = $_B_Folder", "B", ref args, new System.Collections.Generic.Dictionary<string, object> { { "Folder", null } }, ref errorMessage);
            }
            finally
            {
                Console.SetError(stderr);
                PipelineEngine.CloseInteractiveRunspace();
            }

            Assert.Contains("_B_Folder", errors.ToString());
            Assert.DoesNotContain("Object reference", errors.ToString());
        }

        [Fact]
        public void SecondScheduledRunHarvestsTheEventsSinceTheFirstRunsStart()
        {
            string state = PolicyRunner.TempFolder();
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", state);
            Directory.CreateDirectory(Path.Combine(state, "eventlogs"));
            File.WriteAllText(Path.Combine(state, "eventlogs", "Application.json"), "{\"Sources\":[{\"Name\":\"Scheduled Demo\"}],\"Entries\":["
                + "{\"Index\":1,\"EntryType\":\"Information\",\"InstanceId\":7,\"Source\":\"Scheduled Demo\",\"Message\":\"before\",\"TimeGenerated\":\"2024-01-01T10:00:00\"}]}");

            var runs = Callers.Program.Scheduled(Path.Combine(PolicyRunner.RepoRoot, "examples", "ScheduledAudit.amp"), Guid.NewGuid());

            Assert.Contains("Application: before", runs[0]);
            Assert.Contains("Application: run 1", runs[0]);
            Assert.Contains("Application: run 2", runs[1]);
            Assert.Contains("Application: run 1", runs[1]);
            Assert.DoesNotContain("Application: before", runs[1]);
        }

        [Fact]
        public void ResultsCacheLooksItsFolderUpInTheRegistry()
        {
            // The cache folder is named by the device id in the registry: Windows only.
            string results = "<policy name=\"Test\"><task name=\"CollectNetworkDetails\"><outputArgs><object Adapter=\"eth0\" /></outputArgs></task></policy>";

            var handlers = new System.Collections.Generic.List<BaseCacheHandler>();
            string differences = null;
            var e = Record.Exception(() => Cache.ProcessResults(XElement.Parse(results), ref handlers, ref differences, null));

            Assert.NotNull(e);
            Assert.Contains("Cache.GetFolderPath", e.StackTrace);
        }
    }
}
