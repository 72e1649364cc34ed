using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GVCommon;
using PolicyExecutor;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>Policy control, variables, formatting and output activities, run through the start program.</summary>
    public class ControlTests
    {
        private const string Values = "<Variable x:TypeArguments=\"x:String\" Name=\"S\" Default=\"abc\" />"
            + "<Variable x:TypeArguments=\"x:Double\" Name=\"N\" Default=\"5\" />"
            + "<Variable x:TypeArguments=\"s:DateTime\" Name=\"D\" Default=\"01/31/2020 10:00:00\" />";

        /// <summary>A step that only reports Text, to show which branch ran.</summary>
        internal static string Say(string text, string input0 = "Input0=\"x\"") =>
            "<p:FormatString TypeName=\"FormatString\" Text=\"" + text + "\" " + input0 + " Input0_DisplayArg=\"x\" />";

        /// <summary>An IfElse/IfObject branch (IfOption, ElseOption): an ActivityAction running a SequenceActivity.</summary>
        internal static string Branch(string owner, string option, string name, string activities) =>
            "<p:" + owner + "." + option + "><ActivityAction><p:SequenceActivity DisplayName=\"" + name + "\"><p:SequenceActivity.Activities>"
            + activities + "</p:SequenceActivity.Activities></p:SequenceActivity></ActivityAction></p:" + owner + "." + option + ">";

        private static string PolicyId(string amp) => XDocument.Load(amp).Root.Attribute("ID").Value;

        [Fact]
        public void ForEachLoopRunsItsBodyOncePerItemOfAnEarlierStepsCollection()
        {
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(),
                "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Tokens\" /><Variable x:TypeArguments=\"x:Object\" Name=\"Item\" />",
                "<p:SplitString TypeName=\"SplitString\" StringToSplit=\"a, b, c\" StringToSplit_DisplayArg=\"a, b, c\" Separator=\", \" Separator_DisplayArg=\", \" Tokens=\"[Tokens]\" />"
                + "<p:ForEachLoop TypeName=\"ForEachLoop\" CollectionName=\"[Tokens]\" CollectionDisplayName=\"Tokens\" ItemValue=\"[Item]\">"
                + "<p:ForEachLoop.Each><p:ForEachSequence DisplayName=\"Each\"><p:ForEachSequence.Activities>"
                + Say("item {0}", "Input0=\"[Item]\"")
                + "<p:Log TypeName=\"Log\" Message=\"[Item]\" Message_DisplayArg=\"[Item]\" />"
                + "</p:ForEachSequence.Activities></p:ForEachSequence></p:ForEachLoop.Each></p:ForEachLoop>");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(0, exit);
            Assert.Contains("Tokens: a, b, c", output);
            Assert.Equal(new[] { "item a", "item b", "item c" },
                output.Split('\n').Where(l => l.Contains("FormattedString:")).Select(l => l.Split(": ")[1].Trim()));
            // Each pass runs the body's scripts once, not again those of the passes before it.
            string log = Path.Combine(PrileFenConfiguration.LogDirectory, "Test-" + PolicyId(amp).Replace("-", "") + ".log");
            Assert.Equal(new[] { "a", "b", "c" },
                File.ReadAllLines(log).Where(l => l.Contains("PolicyExecutor.Log: ")).Select(l => l.Split("PolicyExecutor.Log: ")[1]));
        }

        [Fact]
        public void IfElseComparesANumberPropertyOfTheLoopItem()
        {
            // The Length of "ab", then of "c" (an Int32), is compared with 1.
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(),
                "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Tokens\" /><Variable x:TypeArguments=\"x:Object\" Name=\"Item\" />",
                "<p:SplitString TypeName=\"SplitString\" StringToSplit=\"ab,c\" StringToSplit_DisplayArg=\"ab,c\" Separator=\",\" Separator_DisplayArg=\",\" Tokens=\"[Tokens]\" />"
                + "<p:ForEachLoop TypeName=\"ForEachLoop\" CollectionName=\"[Tokens]\" CollectionDisplayName=\"Tokens\" ItemValue=\"[Item]\">"
                + "<p:ForEachLoop.Each><p:ForEachSequence DisplayName=\"Each\"><p:ForEachSequence.Activities>"
                + "<p:IfElse TypeName=\"IfElse\" Type=\"number\" VariableNum_DisplayArg=\"Item.Length\" VariableNum_Item=\"[Item]\" VariableNum_ItemProp=\"Length\""
                + " Condition=\"greater than\" ValueNum=\"1\" ValueNum_DisplayArg=\"1\">"
                + Branch("IfElse", "IfOption", "If", Say("then")) + Branch("IfElse", "ElseOption", "Else", Say("else")) + "</p:IfElse>"
                + "</p:ForEachSequence.Activities></p:ForEachSequence></p:ForEachLoop.Each></p:ForEachLoop>");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.True(exit == 0, output);
            Assert.Equal(new[] { "then", "else" },
                output.Split('\n').Where(l => l.Contains("FormattedString:")).Select(l => l.Split(": ")[1].Trim()));
        }

        [Theory]
        [InlineData("IfElse", "string", "VariableString=\"[S]\" VariableString_DisplayArg=\"[S]\" Condition=\"equals\" ValueString=\"ABC\" ValueString_DisplayArg=\"ABC\"", "then")]
        [InlineData("IfElse", "number", "VariableNum=\"[N]\" VariableNum_DisplayArg=\"[N]\" Condition=\"greater than\" ValueNum=\"7\" ValueNum_DisplayArg=\"7\"", "else")]
        [InlineData("IfElse", "date", "VariableDate=\"[D]\" VariableDate_DisplayArg=\"[D]\" Condition=\"less than\" ValueDate=\"02/01/2020 00:00:00\" ValueDate_DisplayArg=\"02/01/2020 00:00:00\"", "then")]
        [InlineData("IfObject", "string", "VariableString=\"[S]\" VariableString_DisplayArg=\"[S]\" Condition=\"contains\" ValueString=\"b\" ValueString_DisplayArg=\"b\"", "then")]
        [InlineData("IfObject", "number", "VariableNum=\"[N]\" VariableNum_DisplayArg=\"[N]\" Condition=\"equals\" ValueNum=\"5\" ValueNum_DisplayArg=\"5\"", "then")]
        [InlineData("IfObject", "date", "VariableDate=\"[D]\" VariableDate_DisplayArg=\"[D]\" Condition=\"greater than\" ValueDate=\"02/01/2020 00:00:00\" ValueDate_DisplayArg=\"02/01/2020 00:00:00\"", null)]
        public void ConditionPicksTheBranch(string activity, string type, string comparison, string branch)
        {
            string body = Branch(activity, "IfOption", "If", Say("then"));
            if (activity == "IfElse")
                body += Branch(activity, "ElseOption", "Else", Say("else"));
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(), Values,
                "<p:" + activity + " TypeName=\"" + activity + "\" Type=\"" + type + "\" " + comparison + ">" + body + "</p:" + activity + ">");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(0, exit);
            if (branch == null)
                Assert.DoesNotContain("FormattedString", output);
            else
            {
                Assert.Contains("FormattedString: " + branch, output);
                Assert.DoesNotContain("FormattedString: " + (branch == "then" ? "else" : "then"), output);
            }
        }

        [Theory]
        [InlineData("x:String", "string", "hello world", "hello world")]
        [InlineData("x:Double", "number", "12", "12")]
        public void AssignmentValueIsSeenByALaterStep(string type, string variableType, string value, string seen)
        {
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(), "<Variable x:TypeArguments=\"" + type + "\" Name=\"Greeting\" />",
                "<p:Assignment TypeName=\"Assignment\" VariableName=\"Greeting\" VariableName_DisplayArg=\"Variables.Greeting\" VariableType=\"" + variableType + "\" Value_DisplayArg=\"" + value + "\" />"
                + Say("greeting {0}", "Input0=\"[Greeting]\""));

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.True(exit == 0, output);
            Assert.Contains("FormattedString: greeting " + seen, output);
        }

        [Fact]
        public void RunPolicyRunsTheLinkedPolicyFromTheServerWithTheParametersGiven()
        {
            // The linked policy, as the server sends it: a script step creates the file its Target
            // parameter names; the parent passes Target and goes on with a step of its own.
            string folder = PolicyRunner.TempFolder(), target = Path.Combine(folder, "from-parent.txt");
            string linked = PolicyRunner.Write(PolicyRunner.TempFolder(), "<Variable x:TypeArguments=\"x:String\" Name=\"Target\" Default=\"unset\" />",
                "<p:CreateFile TypeName=\"CreateFile\" FileName=\"[Target]\" FileName_DisplayArg=\"[Target]\" Overwrite=\"True\" />", ("Target", "unset"));
            string id = PolicyId(linked);
            string server = Path.GetFullPath(ConfigurationManager.AppSettings["TransportFolder"], AppContext.BaseDirectory);
            Directory.CreateDirectory(server);
            File.Copy(linked, Path.Combine(server, id + ".amp"), true);
            // A fresh machine has no dated cache folder yet.
            if (Directory.Exists(FileUtils.LogPath))
                Directory.Delete(FileUtils.LogPath, true);
            string amp = PolicyRunner.Write(folder, "",
                "<p:RunPolicy TypeName=\"RunPolicy\" RunPolicyId=\"" + id + "\" RunPolicyName=\"Linked\"><p:RunPolicy.InArgs><scg:Dictionary x:TypeArguments=\"x:String, p:InArg\">"
                + "<p:InArg x:Key=\"Target\" Name=\"Target\" ArgType=\"string\" DisplayArg=\"" + target + "\">"
                + "<p:InArg.Arg><InArgument x:TypeArguments=\"x:String\">" + target + "</InArgument></p:InArg.Arg>"
                + "<p:InArg.Item><InArgument x:TypeArguments=\"x:Object\" /></p:InArg.Item></p:InArg></scg:Dictionary></p:RunPolicy.InArgs>"
                + "<p:RunPolicy.OutArgs><scg:Dictionary x:TypeArguments=\"x:String, p:OutArg\" /></p:RunPolicy.OutArgs></p:RunPolicy>"
                + Say("after"));

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.True(exit == 0, output);
            Assert.True(File.Exists(target), output);
            Assert.Contains("Create File = Success", output);
            Assert.Contains("FormattedString: after", output);
        }

        [Fact]
        public void CustomViewMapsWorkflowVariablesIntoItsObject()
        {
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(),
                "<Variable x:TypeArguments=\"x:Double\" Name=\"Size\" Default=\"42\" /><Variable x:TypeArguments=\"x:String\" Name=\"Owner\" Default=\"alice\" />",
                "<c:CustomViewActivity xmlns:c=\"clr-namespace:PolicyExecutionEngine.PolicyExecutor.CustomViews;assembly=PolicyExecutionEngine\" DisplayName=\"Disk View\" CustomObjectId=\"ab12\">"
                + "<c:CustomViewActivity.ArgumentMappings>"
                + "<c:ArgumentMapping Id=\"00000000-0000-0000-0000-000000000001\" DisplayName=\"Disk Size\" SourceOutputParameter=\"Size\" SourceOutputParameterDisplayName=\"Size\" SourceDataType=\"Number\" />"
                + "<c:ArgumentMapping Id=\"00000000-0000-0000-0000-000000000002\" DisplayName=\"Owner\" SourceOutputParameter=\"Owner\" SourceOutputParameterDisplayName=\"Owner\" SourceDataType=\"String\" />"
                + "</c:CustomViewActivity.ArgumentMappings></c:CustomViewActivity>");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(0, exit);
            Assert.Contains("Custom View Disk View Mapping Results", output);
            Assert.Contains("Destination: Disk Size\r\n\tValue: 42", output);
            Assert.Contains("Destination: Owner\r\n\tValue: alice", output);
        }

        [Theory]
        [InlineData("<p:Math TypeName=\"Math\" Number0=\"7\" Number0_DisplayArg=\"7\" Number1=\"2\" Number1_DisplayArg=\"2\" Operation=\"divide\" />", "NumberResult: 3.5")]
        [InlineData("<p:DateArithmetic TypeName=\"DateArithmetic\" Date0=\"01/31/2020 10:00:00\" Date0_DisplayArg=\"01/31/2020 10:00:00\" Days=\"True\" Date1_Number=\"30\" Date1_Number_DisplayArg=\"30\" Operation=\"add\" Output=\"Date\" />", "DateResult: 3/1/2020 10:00:00")]
        [InlineData("<p:DateArithmetic TypeName=\"DateArithmetic\" Date0=\"03/01/2020 10:00:00\" Date0_DisplayArg=\"03/01/2020 10:00:00\" Date1=\"01/31/2020 04:00:00\" Date1_DisplayArg=\"01/31/2020 04:00:00\" Operation=\"subtract\" Output=\"Hours\" />", "NumberResult: 726")]
        [InlineData("<p:FormatDate TypeName=\"FormatDate\" Date=\"01/31/2020 10:05:00\" Date_DisplayArg=\"01/31/2020 10:05:00\" Format=\"yyyy-MM-dd HH:mm\" />", "FormattedDate: 2020-01-31 10:05")]
        [InlineData("<p:FormatNumber TypeName=\"FormatNumber\" Number=\"1234.5\" Number_DisplayArg=\"1234.5\" Format=\"N2\" />", "FormattedNumber: 1,234.50")]
        [InlineData("<p:FormatString TypeName=\"FormatString\" Text=\"{}{0} and {1}!\" Input0=\"a\" Input0_DisplayArg=\"a\" Input1=\"b\" />", "FormattedString: a and b!")]
        public void ScriptReturnsWhatItsInputImplies(string activity, string expected)
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(PolicyRunner.TempFolder(), "", activity));

            Assert.Equal(0, exit);
            Assert.Contains(expected, output);
        }

        [Fact]
        public void OutputActivitiesWriteTheCollectionOfAnEarlierStep()
        {
            string folder = PolicyRunner.TempFolder(), data = Path.Combine(folder, "data");
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "a.txt"), "a");
            File.WriteAllText(Path.Combine(data, "b.txt"), "b");
            string csv = Path.Combine(folder, "files.csv"), text = Path.Combine(folder, "files.txt");
            string amp = PolicyRunner.Write(folder, "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Files\" />",
                "<p:FileSearch TypeName=\"FileSearch\" Folder=\"" + data + "\" Folder_DisplayArg=\"x\" Filter=\"*.txt\" Filter_DisplayArg=\"*.txt\" Files=\"[Files]\" />"
                + "<p:HtmlTable TypeName=\"HtmlTable\" Data=\"[Files]\" Data_DisplayArg=\"[Files]\" Property=\"Name\" />"
                + "<p:OutputHtml TypeName=\"OutputHtml\" Data=\"[Files]\" Data_DisplayArg=\"[Files]\" Property=\"Name\" Title=\"Found files\" Title_DisplayArg=\"Found files\" Post=\"The end\" />"
                + "<p:OutputCSV TypeName=\"OutputCSV\" Path=\"" + csv + "\" Path_DisplayArg=\"x\" Data=\"[Files]\" Data_DisplayArg=\"[Files]\" Delimiter=\";\" NoType=\"True\" />"
                + "<p:OutputFile TypeName=\"OutputFile\" FileName=\"" + text + "\" FileName_DisplayArg=\"x\" Data=\"[Files]\" Data_DisplayArg=\"[Files]\" />");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(0, exit);
            Assert.Contains("TableHtml: <table>, <colgroup><col/></colgroup>, <tr><th>Name</th></tr>, <tr><td>a.txt</td></tr>, <tr><td>b.txt</td></tr>, </table>", output);
            Assert.Contains("<title>Found files</title>", output);
            Assert.Contains("The end", output);
            Assert.Equal(new[] { "\"Directory\";\"Name\"", "\"" + data + "\";\"a.txt\"", "\"" + data + "\";\"b.txt\"" }, File.ReadAllLines(csv));
            string written = File.ReadAllText(text);
            Assert.Contains("a.txt", written);
            Assert.Contains("b.txt", written);
        }

        [Fact]
        public void WaitPausesThePolicy()
        {
            var watch = Stopwatch.StartNew();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(PolicyRunner.TempFolder(), "",
                "<p:Wait TypeName=\"Wait\" WaitTime=\"1.5\" WaitTime_DisplayArg=\"1.5\" />"));

            Assert.Equal(0, exit);
            Assert.Contains("Wait = Success", output);
            Assert.True(watch.Elapsed >= TimeSpan.FromSeconds(1.5), watch.Elapsed.ToString());
        }

        [Fact]
        public void LogWritesThePolicyLog()
        {
            string message = "noted " + Guid.NewGuid().ToString("N");
            string amp = PolicyRunner.Write(PolicyRunner.TempFolder(), "",
                "<p:Log TypeName=\"Log\" Message=\"" + message + "\" Message_DisplayArg=\"" + message + "\" />");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(0, exit);
            Assert.Contains("LogMessage: " + message, output);
            string log = Path.Combine(PrileFenConfiguration.LogDirectory, "Test-" + PolicyId(amp).Replace("-", "") + ".log");
            Assert.Contains(message, File.ReadAllText(log));
        }

        [Fact]
        public void FailScriptFailsTheStep()
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(PolicyRunner.TempFolder(), "", "<p:FailScript TypeName=\"FailScript\" />"));

            Assert.Equal(1, exit);
            Assert.Contains("ScriptStatus: 1", output);
            Assert.Contains("Fail Script = Failed", output);
        }

        [Fact]
        public void DivisionByZeroFailsTheStepWithItsReason()
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(PolicyRunner.TempFolder(), "",
                "<p:Math TypeName=\"Math\" Number0=\"1\" Number0_DisplayArg=\"1\" Number1=\"0\" Number1_DisplayArg=\"0\" Operation=\"/\" />"));

            Assert.Equal(1, exit);
            Assert.Contains("Math = Failed", output);
            Assert.Contains("Cannot divide by zero.", output);
        }

        [Theory]
        [InlineData("<p:Math TypeName=\"Math\" Number0_DisplayArg=\"12,x\" Number1=\"2\" Number1_DisplayArg=\"2\" Operation=\"add\" />", "Math: Value for a required argument 'Number0' must be a number")]
        [InlineData("<p:DateArithmetic TypeName=\"DateArithmetic\" Date0=\"01/31/2020 10:00:00\" Date0_DisplayArg=\"01/31/2020 10:00:00\" Days=\"True\" Date1_Number_DisplayArg=\"three\" Operation=\"add\" Output=\"Date\" />", "must be a number")]
        public void NumberThatIsNotOneRefusesThePolicyWithItsReason(string activity, string reason)
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(PolicyRunner.TempFolder(), "", activity));

            Assert.Equal(2, exit);
            Assert.Contains(reason, output);
        }
    }
}
