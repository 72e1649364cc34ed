using System;
using System.Diagnostics;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace PolicyExecutor
{
    /// <summary>
    /// What identifies an installed program. An empty Version or Publisher matches anything; each
    /// field is compared whole and ignoring case or, when its IsRegex flag is set, searched for in
    /// the value as a case-insensitive regular expression.
    /// </summary>
    public class ApplicationCriteria
    {
        public string Application { get; set; }
        public bool ApplicationIsRegex { get; set; }
        public string Version { get; set; }
        public bool VersionIsRegex { get; set; }
        public string Publisher { get; set; }
        public bool PublisherIsRegex { get; set; }
        public bool Uninstall { get; set; }
    }

    /// <summary>An installed program as its Uninstall registry entry describes it.</summary>
    public class ApplicationDetails
    {
        public string Application { get; set; }
        public string UninstallString { get; set; }
        public string QuietUninstallString { get; set; }
    }

    /// <summary>
    /// Finds and removes installed Windows programs. The uninstall methods leave the reason for a
    /// failure in strErrorMsg.
    /// </summary>
    public static class ApplicationUtil
    {
        public static string strErrorMsg = string.Empty;

        const string UNINSTALL_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        static readonly TimeSpan UNINSTALL_TIMEOUT = TimeSpan.FromMinutes(30);

        /// <summary>
        /// The first entry under HKLM ...\Uninstall (64-bit view, then 32-bit view) whose
        /// DisplayName, DisplayVersion and Publisher match, or null when none does.
        /// </summary>
        public static ApplicationDetails IsApplicationInstalled(ApplicationCriteria criteria)
        {
            if (!OperatingSystem.IsWindows())
                throw new PlatformNotSupportedException("Installed programs are read from the Windows registry.");
            RegistryView[] views = Environment.Is64BitOperatingSystem
                ? new[] { RegistryView.Registry64, RegistryView.Registry32 } : new[] { RegistryView.Default };
            foreach (RegistryView view in views)
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey uninstall = hklm.OpenSubKey(UNINSTALL_KEY))
                {
                    if (uninstall == null)
                        continue;
                    foreach (string name in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey entry = uninstall.OpenSubKey(name))
                        {
                            string displayName = entry == null ? null : entry.GetValue("DisplayName") as string;
                            if (string.IsNullOrEmpty(displayName)
                                || !Matches(displayName, criteria.Application, criteria.ApplicationIsRegex)
                                || !Matches(entry.GetValue("DisplayVersion") as string, criteria.Version, criteria.VersionIsRegex)
                                || !Matches(entry.GetValue("Publisher") as string, criteria.Publisher, criteria.PublisherIsRegex))
                                continue;
                            return new ApplicationDetails
                            {
                                Application = displayName,
                                UninstallString = entry.GetValue("UninstallString") as string,
                                QuietUninstallString = entry.GetValue("QuietUninstallString") as string
                            };
                        }
                    }
                }
            }
            return null;
        }

        static bool Matches(string value, string wanted, bool isRegex)
        {
            if (string.IsNullOrEmpty(wanted))
                return true;
            if (value == null)
                return false;
            return isRegex ? Regex.IsMatch(value, wanted, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)
                : string.Equals(value.Trim(), wanted, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs the quiet uninstall command, or the plain one when there is none (an msiexec
        /// /I{code} one is turned into a silent /X{code}), and waits for it. Exit codes 0, 1641 and
        /// 3010 (restart needed) count as success.
        /// </summary>
        public static bool Uninstall(ApplicationDetails details)
        {
            strErrorMsg = string.Empty;
            if (!OperatingSystem.IsWindows())
            {
                strErrorMsg = "Programs can only be uninstalled this way on Windows.";
                return false;
            }
            string command = details.QuietUninstallString;
            if (string.IsNullOrWhiteSpace(command))
            {
                command = details.UninstallString;
                Match msi = Regex.Match(command ?? "", @"^\s*""?msiexec(\.exe)?""?\s+/[IX]\s*(\{[0-9A-F-]+\})", RegexOptions.IgnoreCase);
                if (msi.Success)
                    command = "msiexec.exe /X" + msi.Groups[2].Value + " /qn /norestart";
            }
            if (string.IsNullOrWhiteSpace(command))
            {
                strErrorMsg = "No uninstall command is registered.";
                return false;
            }
            string file, arguments;
            SplitCommand(Environment.ExpandEnvironmentVariables(command.Trim()), out file, out arguments);
            try
            {
                using (Process process = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, CreateNoWindow = true }))
                {
                    if (!process.WaitForExit((int)UNINSTALL_TIMEOUT.TotalMilliseconds))
                    {
                        strErrorMsg = string.Format("'{0}' did not finish within {1} minutes.", command, UNINSTALL_TIMEOUT.TotalMinutes);
                        return false;
                    }
                    if (process.ExitCode == 0 || process.ExitCode == 1641 || process.ExitCode == 3010)
                        return true;
                    strErrorMsg = string.Format("'{0}' exited with code {1}.", command, process.ExitCode);
                    return false;
                }
            }
            catch (Exception e)
            {
                strErrorMsg = string.Format("'{0}' could not be run: {1}", command, e.Message);
                return false;
            }
        }

        /// <summary>Program and arguments of a command line whose program path may be quoted or hold spaces.</summary>
        static void SplitCommand(string command, out string file, out string arguments)
        {
            int end;
            if (command.StartsWith("\""))
            {
                end = command.IndexOf('"', 1);
                file = end < 0 ? command.Trim('"') : command.Substring(1, end - 1);
                arguments = end < 0 ? "" : command.Substring(end + 1).Trim();
                return;
            }
            end = command.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
            if (end < 0 || (end + 4 < command.Length && command[end + 4] != ' '))
                end = command.IndexOf(' ');
            else
                end += 4;
            file = end < 0 ? command : command.Substring(0, end);
            arguments = end < 0 || end >= command.Length ? "" : command.Substring(end).Trim();
        }

        /// <summary>
        /// Uninstalls the Windows Installer product(s) of that exact name through WMI
        /// (Win32_Product.Uninstall). False when none was found or one did not uninstall.
        /// </summary>
        public static bool UninstallProgramFromWmi(string name)
        {
            strErrorMsg = string.Empty;
            if (!OperatingSystem.IsWindows())
            {
                strErrorMsg = "WMI is only available on Windows.";
                return false;
            }
            try
            {
                string wqlName = name.Replace("\\", "\\\\").Replace("'", "\\'");
                bool found = false, uninstalled = true;
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Product WHERE Name = '" + wqlName + "'"))
                using (ManagementObjectCollection products = searcher.Get())
                {
                    foreach (ManagementObject product in products)
                    {
                        using (product)
                        {
                            found = true;
                            uint code = Convert.ToUInt32(product.InvokeMethod("Uninstall", null));
                            if (code != 0 && code != 1641 && code != 3010)
                            {
                                uninstalled = false;
                                strErrorMsg = string.Format("Win32_Product.Uninstall of {0} returned {1}.", name, code);
                            }
                        }
                    }
                }
                if (!found)
                    strErrorMsg = string.Format("{0} is not a Windows Installer product.", name);
                return found && uninstalled;
            }
            catch (Exception e)
            {
                strErrorMsg = e.Message;
                return false;
            }
        }
    }
}
