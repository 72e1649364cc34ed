using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using PolicyExecutor;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>The engine's parts that every job rests on: the catalogue, the script text, start parameters, passwords.</summary>
    public class EngineTests
    {
        public EngineTests()
        {
            // As the start does: the catalogue and the scripts' values are in the en-US form.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
        }

        [Fact]
        public void CatalogueScriptAndArgumentsBecomeTheTextThatRuns()
        {
            var args = new List<ScriptArgument>
            {
                new ScriptArgument("FileName", null, typeof(string), "it's.txt", "In", true),
                new ScriptArgument("CopyName", null, typeof(string), null, "In", true),
                new ScriptArgument { Name = "Result", Direction = "Out" },
                // What ScriptActivity.ExecuteDebug adds for the log.
                new ScriptArgument { Name = "PolicyName", Value = "Demo" },
                new ScriptArgument { Name = "PolicyId", Value = "P1" },
                new ScriptArgument { Name = "ScriptActivityType", Value = "PolicyExecutor.CopyFile" },
                new ScriptArgument { Name = "ScheduleId", Value = Guid.Empty },
            };

            var so = new ScriptObject("CopyFile", "Copy File", args, new Parameters());

            // Every argument's variable carries the prefix _<UniqueString>_.
            string u = "_" + so.UniqueString + "_";
            Assert.Matches("^[0-9A-F]{32}$", so.UniqueString);
            Assert.Contains("function write-log", so.Script);
            Assert.Contains("#CopyFile", so.Script);
            Assert.Contains("$" + u + "FileName = 'it''s.txt'", so.Script);
            Assert.DoesNotContain("$" + u + "CopyName =", so.Script);
            Assert.Contains("-Destination $" + u + "CopyName", so.Script);
            Assert.Contains("$Script:" + u + "Result = 0", so.Script);
            Assert.Contains("write-log -level 2 -info $msg", so.Script);
            // Every %id% is replaced except the one that forms %id%LOGFILE.
            Assert.DoesNotContain("%id%", so.Script.Replace("%id%LOGFILE", ""));
        }

        [Fact]
        public void CatalogueLookups()
        {
            Assert.Equal("Copy File", XmlScriptRepository.DisplayName("CopyFile"));
            // An unknown activity has no script and throws.
            Assert.Throws<FileNotFoundException>(() => XmlScriptRepository.Script("NoSuchActivity"));
        }

        [Fact]
        public void StartParametersMustNameEveryPolicyParameter()
        {
            string folder = PolicyRunner.TempFolder();
            string start = Path.Combine(folder, "start.xml");
            // Names only Folder, which the run rejects with exit code 2.
            new XElement("xml", new XElement("Parameters",
                new XElement("Parameter", new XAttribute("ParameterName", "Folder"), new XAttribute("Value", folder)))).Save(start);

            var (exit, output) = PolicyRunner.Run(Path.Combine("examples", "CopyFiles.amp"), start);

            Assert.Equal(2, exit);
            Assert.Contains("start parameters are not formatted correctly", output);
        }

        [Fact]
        public void EncryptedPasswordIsDecryptedAndPlainTextPassesThrough()
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(""));
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes("s3cret"), aes.IV);
                // The stored form is the 16-byte IV followed by the ciphertext, all in Base64.
                // "s3cret" pads to one 16-byte block, so 32 bytes are stored.
                var stored = new byte[16 + cipher.Length];
                aes.IV.CopyTo(stored, 0);
                cipher.CopyTo(stored, 16);

                Assert.Equal("s3cret", EncryptUtil.Decrypt(Convert.ToBase64String(stored)));
            }
            // Text that isn't in that form comes back unchanged.
            Assert.Equal("typed in plain", EncryptUtil.Decrypt("typed in plain"));
        }
    }
}
