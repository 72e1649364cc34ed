using System.IO;
using System.Xml.Linq;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>The start program running policy files.</summary>
    public class StartTests
    {
        [Fact]
        public void ExampleRunsWithStartParametersInPlaceOfTheDefaults()
        {
            string folder = PolicyRunner.TempFolder();
            string target = Path.Combine(folder, "out");
            string start = Path.Combine(folder, "start.xml");
            new XElement("xml", new XElement("Parameters",
                new XElement("Parameter", new XAttribute("ParameterName", "Folder"), new XAttribute("Value", target)),
                new XElement("Parameter", new XAttribute("ParameterName", "FileName"), new XAttribute("Value", Path.Combine(target, "a.txt"))),
                new XElement("Parameter", new XAttribute("ParameterName", "CopyName"), new XAttribute("Value", Path.Combine(target, "b.txt"))))).Save(start);

            var (exit, output) = PolicyRunner.Run(Path.Combine("examples", "CopyFiles.amp"), start);

            Assert.Equal(0, exit);
            Assert.True(File.Exists(Path.Combine(target, "a.txt")), output);
            Assert.True(File.Exists(Path.Combine(target, "b.txt")), output);
            foreach (string step in new[] { "Create Folder", "Create File", "Copy File", "Folder File Count" })
                Assert.Contains(step + " = Success", output);
            Assert.Contains("Files in the folder: 2", output);
        }

        [Fact]
        public void MissingRequiredArgumentRefusesThePolicyBeforeAnythingRuns()
        {
            string folder = PolicyRunner.TempFolder();
            string made = Path.Combine(folder, "made");
            string amp = PolicyRunner.Write(folder, "",
                "<p:CreateFolder TypeName=\"CreateFolder\" Folder=\"" + made + "\" Folder_DisplayArg=\"" + made + "\" />" +
                "<p:CreateFolder TypeName=\"CreateFolder\" />");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(2, exit);
            Assert.Contains("Value for a required argument 'Folder' was not supplied", output);
            Assert.False(Directory.Exists(made));
        }

        [Fact]
        public void FailedScriptIsReportedAndTheNextStepStillRuns()
        {
            string folder = PolicyRunner.TempFolder();
            string made = Path.Combine(folder, "made");
            string amp = PolicyRunner.Write(folder, "",
                "<p:CopyFile TypeName=\"CopyFile\" FileName=\"" + Path.Combine(folder, "missing.txt") + "\" FileName_DisplayArg=\"x\" CopyName=\"" + Path.Combine(folder, "copy.txt") + "\" CopyName_DisplayArg=\"x\" />" +
                "<p:CreateFolder TypeName=\"CreateFolder\" Folder=\"" + made + "\" Folder_DisplayArg=\"x\" />");

            var (exit, output) = PolicyRunner.Run(amp);

            Assert.Equal(1, exit);
            Assert.Contains("Copy File = Failed", output);
            Assert.Contains("Could not copy", output);
            Assert.Contains("Create Folder = Success", output);
            Assert.True(Directory.Exists(made));
        }
    }
}
