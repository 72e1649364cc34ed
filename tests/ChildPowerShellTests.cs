using System;
using System.IO;
using System.Text;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>RunScript in its child-PowerShell ("64-bit") mode.</summary>
    public class ChildPowerShellTests
    {
        private static string RunScript(string script)
        {
            // ASCII turns any non-ASCII character into '?', so scripts passed here must stay
            // ASCII.
            string base64 = Convert.ToBase64String(Encoding.ASCII.GetBytes(script));
            // OutPut_64 and Results_x64 bind to Out64 and Res64 in Variables; the Name input takes
            // Who, whose default is World.
            return "<p:RunScript TypeName=\"RunScript\" OutPut_64=\"[Out64]\" Results_x64=\"[Res64]\" script=\"" + base64 + "\">"
                + "<p:RunScript.InArgs><p:InArg x:Key=\"Name\" Name=\"Name\" ArgType=\"string\" isRequired=\"True\">"
                + "<p:InArg.Arg><InArgument x:TypeArguments=\"x:String\">[Who]</InArgument></p:InArg.Arg>"
                + "<p:InArg.Item><InArgument x:TypeArguments=\"x:Object\" /></p:InArg.Item></p:InArg></p:RunScript.InArgs>"
                + "<p:RunScript.OutArgs><p:OutArg x:Key=\"Greeting\" Name=\"Greeting\">"
                + "<p:OutArg.Arg><OutArgument x:TypeArguments=\"x:String\">[Greeting]</OutArgument></p:OutArg.Arg></p:OutArg></p:RunScript.OutArgs>"
                + "</p:RunScript>";
        }

        /// <summary>
        /// Every variable the RunScript step binds is declared here, and the tests share it.
        /// </summary>
        private const string Variables = "<Variable x:TypeArguments=\"x:String\" Name=\"Who\" Default=\"World\" />"
            + "<Variable x:TypeArguments=\"x:String\" Name=\"Greeting\" /><Variable x:TypeArguments=\"x:String\" Name=\"Out64\" />"
            + "<Variable x:TypeArguments=\"x:Object\" Name=\"Res64\" />";

        [Fact]
        public void OutArgumentComesBackFromTheChild()
        {
            string folder = PolicyRunner.TempFolder();
            // The child writes its process id: it is not this process.
            string amp = PolicyRunner.Write(folder, Variables, RunScript("$%id%Greeting%id% = 'Hello ' + $%id%Name%id% + ' from ' + $PID"));

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(0, exit);
            Assert.Contains("Greeting: Hello World from ", output);
            // Appending NewLine makes this an exact match on the id, so a child id that merely
            // starts with this process's id still passes.
            Assert.DoesNotContain("Greeting: Hello World from " + Environment.ProcessId + Environment.NewLine, output);
        }

        [Fact]
        public void ScriptThatThrowsInTheChildIsAFailedStep()
        {
            string folder = PolicyRunner.TempFolder();
            string amp = PolicyRunner.Write(folder, Variables, RunScript("throw 'boom from the child'"));

            var (exit, output) = PolicyRunner.Run(amp);

            // Exit 1 is a failed step, as opposed to 2 for a policy refused before it runs.
            Assert.Equal(1, exit);
            Assert.Contains("boom from the child", output);
            Assert.Contains("Run Script = Failed", output);
        }

        [Fact]
        public void ScriptAsAPolicyUserThatCouldNotStartIsAFailedStep()
        {
            // The policy user's process is started through the Windows logon; here (or with a
            // refused logon) it does not start.
            string folder = PolicyRunner.TempFolder();
            string amp = PolicyRunner.Write(folder, Variables, RunScript("$%id%Greeting%id% = 'ran'"));

            // The script is the same kind as above; only the run's user differs, so the failure is
            // the process start, not the script.
            var (exit, output) = PolicyRunner.Run(amp, "", "nobody", "wrong", "NOWHERE");

            Assert.Equal(1, exit);
            Assert.Contains("Run Script = Failed", output);
        }
    }
}
