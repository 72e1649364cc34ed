using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// A server on 127.0.0.1 that a test starts and stops at its end (under `timeout`, so it
    /// ends by itself too): pure-ftpd, python3's http.server and python3's smtpd sink, OpenSSH's
    /// sshd and busybox's telnetd.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        private readonly Process process;
        private readonly StringBuilder output = new StringBuilder();

        public int Port { get; }

        /// <summary>What the server printed (the SMTP sink prints each message).</summary>
        public string Output { get { lock (output) return output.ToString(); } }

        private LocalServer(int port, string file, params string[] args)
        {
            Port = port;
            var start = new ProcessStartInfo("timeout") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add("120");
            start.ArgumentList.Add(file);
            foreach (string a in args)
                start.ArgumentList.Add(a);
            process = Process.Start(start);
            DataReceivedEventHandler keep = (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.OutputDataReceived += keep;
            process.ErrorDataReceived += keep;
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (DateTime until = DateTime.Now.AddSeconds(10); ; Thread.Sleep(100))
            {
                try { using (var c = new TcpClient()) c.Connect(IPAddress.Loopback, port); return; }
                catch (SocketException) when (DateTime.Now < until && !process.HasExited) { }
                catch (SocketException) { Dispose(); throw new InvalidOperationException(file + " did not start: " + Output); }
            }
        }

        private static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static LocalServer Http(string folder)
        {
            int port = FreePort();
            return new LocalServer(port, "python3", "-m", "http.server", "--bind", "127.0.0.1", "--directory", folder, port.ToString());
        }

        public static LocalServer Smtp()
        {
            int port = FreePort();
            return new LocalServer(port, "python3", "-W", "ignore", "-u", "-m", "smtpd", "-n", "-c", "DebuggingServer", "127.0.0.1:" + port);
        }

        /// <summary>
        /// pure-ftpd with one virtual user, tester (password secret, stored as a SHA-512 crypt hash
        /// since pure-pw's own hashing takes seconds), run as nobody and shut in root.
        /// </summary>
        public static LocalServer Ftp(string root)
        {
            string db = Path.Combine(Path.GetDirectoryName(root), "ftpusers");
            Process.Start("chmod", new[] { "-R", "a+rwX", root }).WaitForExit(10000);
            File.WriteAllText(db + ".passwd", "tester:$6$peetests$mX5/B5X/3OE7whClyzg0tVk9x8Tz7idRVAtD5wIxhZ9SujUQiDVJPlV7xRxT26HUaNxZbsSB3r5xzBlhpf9rs."
                + ":65534:65534::" + root + "/./::::::::::::\n");
            Process.Start("/usr/bin/pure-pw", new[] { "mkdb", db + ".pdb", "-f", db + ".passwd" }).WaitForExit(10000);
            int port = FreePort();
            return new LocalServer(port, "/usr/sbin/pure-ftpd", "-S", "127.0.0.1," + port, "-l", "puredb:" + db + ".pdb", "-E", "-A", "-H");
        }

        /// <summary>
        /// Debian's OpenSSH server with the configuration file config (a Port line is added to it),
        /// in the foreground; it needs its privilege separation folder /run/sshd.
        /// </summary>
        public static LocalServer Ssh(string config)
        {
            int port = FreePort();
            File.AppendAllText(config, "Port " + port + "\n");
            Directory.CreateDirectory("/run/sshd");
            return new LocalServer(port, "/usr/sbin/sshd", "-D", "-e", "-f", config);
        }

        /// <summary>busybox's telnetd (of busybox-static), running login for each connection.</summary>
        public static LocalServer Telnet(string login)
        {
            int port = FreePort();
            return new LocalServer(port, "busybox", "telnetd", "-F", "-b", "127.0.0.1", "-p", port.ToString(), "-l", login);
        }

        public void Dispose()
        {
            if (!process.HasExited)
                process.Kill(true);
            process.WaitForExit();
        }
    }
}
