using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>Processes, network, web and FTP transfers and mail, against servers the tests start on 127.0.0.1.</summary>
    public class NetworkTests
    {
        /// <summary>
        /// This is a string.Format template. It holds no braces other than {0}, which receives the
        /// password.
        /// </summary>
        private const string Password = "<Variable x:TypeArguments=\"p:Password\" Name=\"Pw\"><Variable.Default><Literal x:TypeArguments=\"p:Password\">"
            + "<p:Password PasswordValue=\"{0}\" /></Literal></Variable.Default></Variable>";

        /// <summary>An input with its design-time text.</summary>
        private static string A(string name, string value)
        {
            // The value is inserted without XML escaping, so it must not contain quotes, '<' or
            // '&'.
            return " " + name + "=\"" + value + "\" " + name + "_DisplayArg=\"" + value + "\"";
        }

        private static (int Exit, string Output) Run(string folder, string variables, string activity)
        {
            return PolicyRunner.Run(PolicyRunner.Write(folder, variables, activity));
        }

        /// <summary>The printed value of an output argument.</summary>
        private static string Out(string output, string name)
        {
            // Output lines are indented, so each is trimmed before matching. First throws when no
            // line starts with "name:", which fails the test.
            return output.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(name + ":")).Substring(name.Length + 1).Trim();
        }

        /// <summary>This machine's network interfaces, as Linux lists them.</summary>
        private static string[] Interfaces()
        {
            // Each network interface in /sys/class/net has a type file, so only entries with one
            // are counted. This ties the test to Linux.
            return Directory.GetFileSystemEntries("/sys/class/net").Where(d => File.Exists(Path.Combine(d, "type"))).ToArray();
        }

        /// <summary>Runs one FTP activity against pure-ftpd (user tester, root holding pub/a.txt); the folder also holds local.txt.</summary>
        private static (int Exit, string Output, string Folder) Ftp(string type, Func<string, string> inputs, string password = "secret")
        {
            // The server serves root only. local.txt sits outside it, so it can appear on the
            // server only through an upload.
            string folder = PolicyRunner.TempFolder(), root = Path.Combine(folder, "root");
            Directory.CreateDirectory(Path.Combine(root, "pub"));
            File.WriteAllText(Path.Combine(root, "pub", "a.txt"), "hello");
            File.WriteAllText(Path.Combine(folder, "local.txt"), "uploaded");
            // The server is disposed once the step has run. Files written into the folder stay for
            // the caller to check.
            using (LocalServer ftp = LocalServer.Ftp(root))
            {
                var (exit, output) = Run(folder, string.Format(Password, password), "<p:" + type + " TypeName=\"" + type + "\""
                    + A("Host", "127.0.0.1:" + ftp.Port) + A("User", "tester") + " Password=\"[Pw]\"" + inputs(folder) + " />");
                return (exit, output, folder);
            }
        }

        [Fact]
        public void StopProcessStopsTheProcessWithThatPid()
        {
            // A 60-second sleep outlives the step. Exiting within 5 seconds shows the step stopped
            // it; disposing the Process object does not end the process.
            using (Process sleep = Process.Start("sleep", "60"))
            {
                var (exit, output) = Run(PolicyRunner.TempFolder(), "", "<p:StopProcess TypeName=\"StopProcess\"" + A("PID", sleep.Id.ToString()) + " />");

                Assert.Equal(0, exit);
                Assert.Contains("Stop Process = Success", output);
                Assert.True(sleep.WaitForExit(5000), output);
            }
        }

        [Fact]
        public void NetworkAdapterInformationListsEveryInterface()
        {
            // Each interface name is followed by a space in the printed list. The loopback address
            // must be listed too.
            var (exit, output) = Run(PolicyRunner.TempFolder(), "", "<p:NetworkAdapterInformation TypeName=\"NetworkAdapterInformation\"" + A("Computer", "localhost") + " />");

            Assert.Equal(0, exit);
            string adapters = Out(output, "NetworkAdapters");
            foreach (string nic in Interfaces())
                Assert.Contains(Path.GetFileName(nic) + " ", adapters);
            Assert.Contains("127.0.0.1", adapters);
        }

        [Fact]
        public void CollectNetworkDetailsGivesTheEthernetAdaptersAndTheirMacAddresses()
        {
            var (exit, output) = Run(PolicyRunner.TempFolder(), "", "<p:CollectNetworkDetails TypeName=\"CollectNetworkDetails\" Computer=\"localhost\" />");

            Assert.Equal(0, exit);
            string adapters = Out(output, "NetworkAdapters");
            // Interface type 1 is Ethernet on Linux. The MAC address read from sysfs is lower
            // case, while the step prints it in upper case.
            foreach (string nic in Interfaces().Where(d => File.ReadAllText(Path.Combine(d, "type")).Trim() == "1"))
                Assert.Contains(Path.GetFileName(nic) + " " + File.ReadAllText(Path.Combine(nic, "address")).Trim().ToUpperInvariant(), adapters);
            // Loopback is not an Ethernet adapter, so no entry may start with its name.
            Assert.DoesNotContain(adapters.Split(", "), a => a.StartsWith("lo "));
        }

        [Fact]
        public void NetworkStatisticsFindsAListenerByItsLocalPort()
        {
            // Port 0 lets the system pick a free port, which is read back once the listener has
            // started.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var (exit, output) = Run(PolicyRunner.TempFolder(), "", "<p:NetworkStatistics TypeName=\"NetworkStatistics\" FilterType=\"LocalPort\"" + A("Filter", port.ToString()) + " />");

                Assert.Equal(0, exit);
                // The filter must match exactly this one listening socket.
                Assert.Equal("TCP 127.0.0.1:" + port + " Listen", Out(output, "NetworkObjects"));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void TestNetworkConnectivityGetsAReplyFromLoopback()
        {
            var (exit, output) = Run(PolicyRunner.TempFolder(), "", "<p:TestNetworkConnectivity TypeName=\"TestNetworkConnectivity\"" + A("To", "127.0.0.1") + " />");

            Assert.Equal(0, exit);
            // Status 0 is IPStatus.Success, a reply received.
            Assert.Equal("0", Out(output, "Status"));
        }

        [Fact]
        public void DownloadFileFromUrlSavesWhatTheWebServerServes()
        {
            string folder = PolicyRunner.TempFolder(), www = Path.Combine(folder, "www"), target = Path.Combine(folder, "page.txt");
            Directory.CreateDirectory(www);
            File.WriteAllText(Path.Combine(www, "page.txt"), "web content");
            (int Exit, string Output) run;
            // The server stops before the asserts; by then the file is already on disk.
            using (LocalServer http = LocalServer.Http(www))
                run = Run(folder, "", "<p:DownloadFileFromURL TypeName=\"DownloadFileFromURL\"" + A("RemoteFileURL", "http://127.0.0.1:" + http.Port + "/page.txt") + A("SaveAsFileName", target) + " />");

            Assert.Equal(0, run.Exit);
            Assert.Equal("web content", File.ReadAllText(target));
        }

        [Fact]
        public void ListFtpFilesGivesTheEntriesOfTheRemoteDirectory()
        {
            var (exit, output, _) = Ftp("ListFTPFiles", f => A("RemoteDirectory", "/pub"));

            Assert.Equal(0, exit);
            // Five bytes is the length of the content seeded into pub/a.txt.
            Assert.StartsWith("a.txt (File, 5 bytes, ", Out(output, "RemoteObjects"));
        }

        [Fact]
        public void DownloadFileFromFtpSavesTheRemoteFile()
        {
            // RemoteFile has no leading slash, so it is resolved from the login's root.
            var (exit, output, folder) = Ftp("DownloadFileFromFTP", f => A("RemoteFile", "pub/a.txt") + A("SaveAsFileName", Path.Combine(f, "got.txt")));

            Assert.Equal(0, exit);
            Assert.Equal("hello", File.ReadAllText(Path.Combine(folder, "got.txt")));
        }

        [Fact]
        public void UploadFileToFtpStoresTheLocalFileOnTheServer()
        {
            var (exit, output, folder) = Ftp("UploadFileToFTP", f => A("RemotePath", "pub") + A("RemoteFile", "b.txt") + A("LocalFile", Path.Combine(f, "local.txt")));

            Assert.Equal(0, exit);
            Assert.Equal("uploaded", File.ReadAllText(Path.Combine(folder, "root", "pub", "b.txt")));
        }

        [Fact]
        public void FtpServerRefusingTheLoginFailsTheStepWithItsReply()
        {
            // With the wrong password the server answers 530, and that reply must appear in the
            // failed step's output.
            var (exit, output, _) = Ftp("ListFTPFiles", f => A("RemoteDirectory", "/pub"), "wrong");

            Assert.Equal(1, exit);
            Assert.Contains("List FTP Files = Failed", output);
            Assert.Contains("(530) Not logged in", output);
        }

        [Fact]
        public void SendEmailDeliversTheMessageWithItsAttachment()
        {
            string folder = PolicyRunner.TempFolder(), attachment = Path.Combine(folder, "report.txt");
            File.WriteAllText(attachment, "attached");
            // This is not a using block because Output is read after Dispose, so the server has to
            // keep what it received.
            LocalServer smtp = LocalServer.Smtp();
            (int Exit, string Output) run;
            try
            {
                // To lists recipients separated by "; ", and the message header must carry them
                // separated by ", ".
                run = Run(folder, string.Format(Password, "secret"), "<p:SendEmail TypeName=\"SendEmail\"" + A("Host", "127.0.0.1") + A("Port", smtp.Port.ToString())
                    + A("User", "tester") + " Password=\"[Pw]\" EnableSsl=\"False\"" + A("From", "policy@example.com") + A("To", "b@example.com; c@example.com")
                    + A("Subject", "Nightly report") + A("Body", "All done") + " Attachment=\"" + attachment + "\" />");
            }
            finally
            {
                smtp.Dispose();
            }

            Assert.Equal(0, run.Exit);
            // The attachment is checked by its file name in the message header and by its encoded
            // body.
            foreach (string part in new[] { "From: policy@example.com", "To: b@example.com, c@example.com", "Subject: Nightly report", "All done", "name=report.txt", "YXR0YWNoZWQ=" })
                Assert.Contains(part, smtp.Output);
        }
    }
}
