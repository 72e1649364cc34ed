using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.Encodings.Web;
using System.Text.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// Runs policy files through the start program, as the README's run command does, and writes
    /// small policies around a few activity elements.
    /// </summary>
    public static class PolicyRunner
    {
        public const string Activities = "http://schemas.microsoft.com/netfx/2009/xaml/activities";

        /// <summary>The checkout's root (the folder holding stubs/).</summary>
        public static readonly string RepoRoot;

        static PolicyRunner()
        {
            // As in the README's run command: pwsh from .tools on PATH, the stand-in modules first on PSModulePath.
            RepoRoot = typeof(PolicyRunner).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "RepoRoot").Value;
            Environment.SetEnvironmentVariable("PATH", Path.Combine(RepoRoot, ".tools") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("PSModulePath", Path.Combine(RepoRoot, "stubs", "modules") + Path.PathSeparator + Environment.GetEnvironmentVariable("PSModulePath"));
        }

        public static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pee-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A new state folder of the stand-in modules (PEE_STANDIN_STATE) holding these files (%F% in a
        /// text stands for the folder); returns the folder.
        /// </summary>
        public static string Seed(params (string File, string Text)[] files)
        {
            string folder = TempFolder();
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            foreach (var (file, text) in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.WriteAllText(Path.Combine(folder, file), text.Replace("%F%", folder));
            }
            return folder;
        }

        /// <summary>
        /// Checks a "file|text" item against the state folder: the file holds text (JSON compacted
        /// first), does not hold it when text starts with !, is gone when text is empty.
        /// </summary>
        public static void CheckStateFile(string folder, string check)
        {
            string path = Path.Combine(folder, check.Substring(0, check.IndexOf('|'))), text = check.Substring(check.IndexOf('|') + 1);
            Assert.True(File.Exists(path) == (text != ""), path);
            if (text == "")
                return;
            string content = File.ReadAllText(path);
            if (content.TrimStart().StartsWith("{") || content.TrimStart().StartsWith("["))
                content = JsonSerializer.Serialize(JsonDocument.Parse(content).RootElement, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            if (text.StartsWith("!"))
                Assert.DoesNotContain(text.Substring(1), content);
            else
                Assert.Contains(text, content);
        }

        /// <summary>Runs PolicyHost with these arguments; returns its exit code and what it printed.</summary>
        public static (int Exit, string Output) Run(params string[] args)
        {
            TextWriter stdout = Console.Out, stderr = Console.Error;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetError(output);
            try
            {
                int exit = PolicyHost.Program.Main(args);
                return (exit, output.ToString());
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }
        }

        /// <summary>
        /// Writes a policy whose root holds these variables and activities (XAML, prefix p for the
        /// engine's activities) and these start parameters (name, value), and returns its path.
        /// </summary>
        public static string Write(string folder, string variables, string activities, params (string Name, string Value)[] parameters)
        {
            string data = "<xml><Parameters>";
            foreach (var p in parameters)
                data += string.Format("<Parameter ParameterName=\"{0}\" Label=\"{0}\" ParameterType=\"string\" Value=\"{1}\" />", p.Name, SecurityElement.Escape(p.Value));
            data += "</Parameters><GlobalVariables /><OutputParameters /></xml>";
            string amp = "<Policy ID=\"" + Guid.NewGuid() + "\" Name=\"Test\" Version=\"1.6.0.0\">"
                + "<Object Data=\"" + SecurityElement.Escape(data) + "\" />"
                + "<LinkManager xmlns=\"http://schemas.datacontract.org/2004/07/PolicyExecutor\"><hashset /></LinkManager>"
                + "<Activity x:Class=\"Test\" xmlns=\"" + Activities + "\" xmlns:p=\"clr-namespace:PolicyExecutor;assembly=PolicyExecutionEngine\""
                + " xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:s=\"clr-namespace:System;assembly=mscorlib\""
                + " xmlns:scg=\"clr-namespace:System.Collections.Generic;assembly=mscorlib\">"
                + "<x:Members><x:Property Name=\"PolicyGUID\" Type=\"InArgument(x:String)\" /></x:Members>"
                + "<p:PolicySequence><p:PolicySequence.Variables>" + variables + "</p:PolicySequence.Variables>"
                + "<p:PolicySequence.Activities>" + activities + "</p:PolicySequence.Activities></p:PolicySequence></Activity></Policy>";
            string path = Path.Combine(folder, "policy.amp");
            File.WriteAllText(path, amp);
            return path;
        }
    }
}
