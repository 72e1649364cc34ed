using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The SSH and telnet session activities against a device: the stand-in device command line
    /// (stubs/NetworkDevice/device-cli, host name R1, enable password cisco) is the login shell of a
    /// user made for the test (password secret), reached through Debian's sshd and through busybox's
    /// telnetd running login, both on 127.0.0.1. Each policy opens a session, runs the steps under
    /// test and closes it.
    /// </summary>
    public class DeviceSessionTests
    {
        /// <summary>
        /// The login password Pw and the enable password EnPw (a text variable, which a Password
        /// argument takes as it is).
        /// </summary>
        private const string Passwords = "<Variable x:TypeArguments=\"p:Password\" Name=\"Pw\"><Variable.Default><Literal x:TypeArguments=\"p:Password\">"
            + "<p:Password PasswordValue=\"{0}\" /></Literal></Variable.Default></Variable><Variable x:TypeArguments=\"x:String\" Default=\"cisco\" Name=\"EnPw\" />";

        /// <summary>
        /// A device folder holding the stand-in and its device.conf, its user, and sshd (fixed cipher
        /// and MAC, its own ed25519 host key) and telnetd serving it; all removed at the end.
        /// </summary>
        private sealed class Device : IDisposable
        {
            /// <summary>
            /// Each Device gets its own account: "pee" plus the first 12 hex digits of a new GUID,
            /// 15 characters in all. Two devices therefore never share a login.
            /// </summary>
            public readonly string Folder = PolicyRunner.TempFolder(), User = "pee" + Guid.NewGuid().ToString("N").Substring(0, 12);
            public readonly LocalServer Ssh, Telnet;

            public Device()
            {
                string shell = Path.Combine(Folder, "device-cli");
                File.Copy(Path.Combine(PolicyRunner.RepoRoot, "stubs", "NetworkDevice", "device-cli"), shell);
                File.WriteAllText(Path.Combine(Folder, "device.conf"), "hostname R1\nenable password cisco\n");
                // The mode is parsed from octal: 7*64 + 5*8 + 5 = 493. That gives read, write and
                // execute to the owner, and read and execute to everyone else.
                var open = (UnixFileMode)Convert.ToInt32("755", 8);
                File.SetUnixFileMode(shell, open);
                // The new user owns neither the folder nor the program, so both need the bits for
                // others. Execute lets it enter the home folder and run the login shell.
                File.SetUnixFileMode(Folder, open);
                // The parent folder only gains execute for others, keeping its other bits. The
                // user can then pass through it to the home folder without being able to list it.
                File.SetUnixFileMode(Path.GetDirectoryName(Folder), File.GetUnixFileMode(Path.GetDirectoryName(Folder)) | UnixFileMode.OtherExecute);
                // -M is used because the home folder already exists. With the copied program as
                // the login shell, every SSH or telnet login lands at the device prompt. From here
                // on the account exists, so a failure must remove it.
                Command("useradd", "-M", "-d", Folder, "-s", shell, User);
                try
                {
                    // chpasswd reads "name:password" lines on standard input. The user name is
                    // only letters and hex digits, so the single quotes need no escaping.
                    Command("sh", "-c", "echo '" + User + ":secret' | chpasswd");
                    // The key has no passphrase, so sshd can load the host key without a prompt.
                    Command("ssh-keygen", "-q", "-t", "ed25519", "-N", "", "-f", Path.Combine(Folder, "hostkey"));
                    // Only password login is offered, so a wrong password ends with "Permission
                    // denied (password).". The single cipher and MAC are what the
                    // connection-details row expects to read back. With no message of the day or
                    // last login, the first output is the device prompt.
                    File.WriteAllText(Path.Combine(Folder, "sshd_config"), "ListenAddress 127.0.0.1\nHostKey " + Path.Combine(Folder, "hostkey") + "\nPidFile none\n"
                        + "UsePAM no\nPasswordAuthentication yes\nKbdInteractiveAuthentication no\nAllowUsers " + User + "\n"
                        + "Ciphers aes256-ctr\nMACs hmac-sha2-512\nPrintMotd no\nPrintLastLog no\n");
                    Ssh = LocalServer.Ssh(Path.Combine(Folder, "sshd_config"));
                    Telnet = LocalServer.Telnet("/bin/login");
                }
                catch
                {
                    // Ssh or Telnet may still be null here, which Dispose allows for.
                    Dispose();
                    throw;
                }
            }

            /// <summary>
            /// The public key file reads "type key comment". The first two fields are the form the
            /// connection-details step prints as HostKey.
            /// </summary>
            public string HostKey => string.Join(" ", File.ReadAllText(Path.Combine(Folder, "hostkey.pub")).Split(' ')[..2]);

            /// <summary>Runs a command, again while the user database is locked by another one.</summary>
            private static void Command(string file, params string[] args)
            {
                // Up to 21 attempts are made, 250 ms apart (about 5 seconds). After the last one
                // fails, its error output is thrown.
                for (int i = 0; ; i++)
                {
                    using (Process p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardError = true }))
                    {
                        // Standard error is read to the end before waiting, so a command that
                        // fills the pipe cannot block its own exit.
                        string error = p.StandardError.ReadToEnd();
                        p.WaitForExit();
                        if (p.ExitCode == 0)
                            return;
                        if (i == 20)
                            throw new InvalidOperationException(file + ": " + error);
                    }
                    Thread.Sleep(250);
                }
            }

            public void Dispose()
            {
                // Null-conditional, because this also runs from the constructor when a server was
                // never started.
                Ssh?.Dispose();
                Telnet?.Dispose();
                // -f removes the account even while one of its sessions is still open.
                Command("userdel", "-f", User);
            }
        }

        private static (int Exit, string Output) Run(Device device, string password, string steps)
        {
            // The ports are only known once the servers run, so the placeholders are filled per
            // device.
            steps = steps.Replace("%USER%", device.User).Replace("%SSHPORT%", device.Ssh.Port.ToString()).Replace("%TELNETPORT%", device.Telnet.Port.ToString());
            // The password is formatted into {0}. Passwords holds no other braces, and any brace
            // added to it must be doubled.
            return PolicyRunner.Run(PolicyRunner.Write(device.Folder, string.Format(Passwords, password), steps));
        }

        private static void Expect(string text, string output)
        {
            Assert.True(output.Contains(text), "Not found: " + text + "\nin: " + output);
        }

        /// <summary>
        /// [Pw] binds the Pw variable. %USER% and %SSHPORT% are filled in by Run.
        /// </summary>
        private const string OpenSsh = "<p:OpenSession TypeName=\"OpenSession\" SSHServer=\"127.0.0.1\" SSHServer_DisplayArg=\"127.0.0.1\" UserName=\"%USER%\" UserName_DisplayArg=\"%USER%\""
            + " Password=\"[Pw]\" Password_DisplayArg=\"[Pw]\" PortNumber=\"%SSHPORT%\" PortNumber_DisplayArg=\"%SSHPORT%\" />";

        private const string OpenTelnet = "<p:TelnetOpenSession TypeName=\"TelnetOpenSession\" HostNameOrIP=\"127.0.0.1\" HostNameOrIP_DisplayArg=\"127.0.0.1\" UserName=\"%USER%\""
            + " Password=\"[Pw]\" PortNumber=\"%TELNETPORT%\" PortNumber_DisplayArg=\"%TELNETPORT%\" />";

        [Theory]
        [InlineData("", "Open Session = Success", "Close Connection = Success", "HostNameArrow: True\n", "Host: 127.0.0.1\n", "ShellOpened: True\n", "ShellConnected: True\n",
            "Connected: True\n", "SSHOutput: R1>\n", "SSHOutput: exit\n")]
        [InlineData("<p:CommandSet TypeName=\"CommandSet\" SSHCommandSet=\"show privilege; terminal length 0; show terminal\" />", "Command Set = Success",
            "SSHOutput: show privilege\nCurrent privilege level is 1\nR1>terminal length 0\nR1>show terminal\nLine 0, Type: \"vt100\"\nLength: 0 lines, Width: 80 columns\nR1>\n")]
        [InlineData("<p:EnableCisco TypeName=\"EnableCisco\" EnablePassword=\"[EnPw]\" EnablePassword_DisplayArg=\"[EnPw]\" />", "Enable Cisco = Success",
            "HostNameHash: True\n", "SSHOutput: enable\nPassword: \nR1#\n")]
        [InlineData("<p:GetConnectionDetails TypeName=\"GetConnectionDetails\" />", "Get Connection Details = Success", "IO: Renci.SshNet.ShellStream\n", "ShellOpened: True\n",
            "ShellConnected: True\n", "RemoveTerminalEmulationCharacters: True\n", "ExpectPattern: R1[>#]$\n", "Connected: True\n", "Cipher: aes256-ctr\n", "Mac: hmac-sha2-512\n",
            "ServerVersion: SSH-2.0-OpenSSH_", "ClientVersion: SSH-2.0-Renci.SshNet.SshClient.2026.0.1\n", "Host: 127.0.0.1\n", "HostKey: %HOSTKEY%\n", "Port: %SSHPORT%\n", "Username: %USER%\n")]
        [InlineData("<p:SendCommandsandReceiveResponse TypeName=\"SendCommandsandReceiveResponse\" SSHCommand=\"show terminal\" SSHCommand_DisplayArg=\"show terminal\" SSHOutputExpect=\"lines\" />",
            "SSHOutput: show terminal\nLine 0, Type: \"vt100\"\nLength: 24 lines\n")]
        [InlineData("<p:SetTerminalLength TypeName=\"SetTerminalLength\" Length=\"0\" Length_DisplayArg=\"0\" SetTermLenorPagerLen=\"Pager\" />"
            + "<p:SendCommandsandReceiveResponse TypeName=\"SendCommandsandReceiveResponse\" SSHCommand=\"show terminal\" SSHCommand_DisplayArg=\"show terminal\" />",
            "SSHOutput: terminal pager 0\nR1>\n", "Length: 0 lines, Width: 80 columns\nR1>\n")]
        public void SshStep(string steps, params string[] expected)
        {
            using (var device = new Device())
            {
                // Every policy opens a session first and closes it last, so each row lists only
                // the steps in between.
                var (exit, output) = Run(device, "secret", OpenSsh + steps + "<p:CloseConnection TypeName=\"CloseConnection\" />");

                Assert.True(exit == 0, output);
                foreach (string text in expected)
                    Expect(text.Replace("%HOSTKEY%", device.HostKey).Replace("%SSHPORT%", device.Ssh.Port.ToString()).Replace("%USER%", device.User), output);
            }
        }

        [Theory]
        [InlineData("", "Telnet Open Session = Success", "Telnet Close Session = Success", "TelnetConnectionClient: 127.0.0.1:%TELNETPORT%\n", "IsConnected: True\n",
            "ReceiveTimeout: 10000\n", "SendTimeout: 10000\n", " login: %USER%\nPassword: \n", "R1>\n")]
        [InlineData("<p:TelnetCommandSet TypeName=\"TelnetCommandSet\" CommandSet=\"show privilege;terminal pager 30;show terminal\" />", "Telnet Command Set = Success",
            "TelnetOutput: show privilege\nCurrent privilege level is 1\nR1>terminal pager 30\nR1>show terminal\nLine 0", "\nLength: 30 lines, Width: 80 columns\nR1>\n")]
        [InlineData("<p:TelnetEnableCisco TypeName=\"TelnetEnableCisco\" EnablePassword=\"[EnPw]\" EnablePassword_DisplayArg=\"[EnPw]\" />"
            + "<p:TelnetSendCommandandReceiveResponse TypeName=\"TelnetSendCommandandReceiveResponse\" TelnetCommand=\"show privilege\" TelnetCommand_DisplayArg=\"show privilege\" />",
            "Telnet Enable Cisco = Success", "TelnetOutput: enable\nPassword: \nR1#\n", "Current privilege level is 15\nR1#\n")]
        [InlineData("<p:TelnetGetConnectionDetails TypeName=\"TelnetGetConnectionDetails\" />", "Telnet Get Connection Details = Success",
            "TelnetConnectionClient: 127.0.0.1:%TELNETPORT%\n   IsConnected: True\n   IsConnectionAvailable: 0\n", "ReceiveTimeout: 10000\n   SendTimeout: 10000\n   Result: 0\n")]
        [InlineData("<p:TelnetSendCommandandReceiveResponse TypeName=\"TelnetSendCommandandReceiveResponse\" TelnetCommand=\"show privilege\" TelnetCommand_DisplayArg=\"show privilege\" Expect=\"level\" />",
            "Telnet Send Commandand Receive Response = Success", "TelnetOutput: show privilege\nCurrent privilege level\n")]
        [InlineData("<p:TelnetSetTerminalLength TypeName=\"TelnetSetTerminalLength\" Length=\"12\" Length_DisplayArg=\"12\" SetTermLenorPagerLen=\"Terminal\" />"
            + "<p:TelnetSendCommandandReceiveResponse TypeName=\"TelnetSendCommandandReceiveResponse\" TelnetCommand=\"show terminal\" TelnetCommand_DisplayArg=\"show terminal\" />",
            "Telnet Set Terminal Length = Success", "TelnetOutput: terminal length 12\nR1>\n", "Length: 12 lines, Width: 80 columns\nR1>\n")]
        public void TelnetStep(string steps, params string[] expected)
        {
            using (var device = new Device())
            {
                var (exit, output) = Run(device, "secret", OpenTelnet + steps + "<p:TelnetCloseSession TypeName=\"TelnetCloseSession\" />");

                Assert.True(exit == 0, output);
                foreach (string text in expected)
                    Expect(text.Replace("%TELNETPORT%", device.Telnet.Port.ToString()).Replace("%USER%", device.User), output);
            }
        }

        /// <summary>
        /// The same open step runs with "wrong" as the login password. It must fail with exit code
        /// 1 and show the server's reason in the output.
        /// </summary>
        [Theory]
        [InlineData(OpenSsh, "Open Session = Failed", "Permission denied (password).")]
        [InlineData(OpenTelnet, "Telnet Open Session = Failed", "The login was refused: Login incorrect")]
        public void AWrongPasswordAtLoginFailsTheOpenStep(string open, string failed, string reason)
        {
            using (var device = new Device())
            {
                // Only the open step runs here, with no close step.
                var (exit, output) = Run(device, "wrong", open);

                Assert.Equal(1, exit);
                Assert.Contains(failed, output);
                Assert.Contains(reason, output);
            }
        }
    }
}
