using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace GVCommon
{
    /// <summary>
    /// Starts processes outside the agent's own logon: in a logged-on user's session with that
    /// user's token, in that session with the SYSTEM token (no UAC prompt), or as an account given
    /// by name and password. A Windows service running as LocalSystem can do all three; on other
    /// systems there are no such sessions, so the start methods report failure.
    /// The handles of the started process are closed here; only the ids are handed back.
    /// </summary>
    public static class ApplicationLoader
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public uint dwProcessId;
            public uint dwThreadId;
        }

        /// <summary>ShowWindow values for STARTUPINFO.wShowWindow.</summary>
        public enum eShowWindow
        {
            Hide = 0,
            Normal = 1,
            ShowMinimized = 2,
            Maximized = 3,
            ShowNoActivate = 4,
            Show = 5,
            Minimize = 6,
            ShowMinNoActive = 7,
            ShowNA = 8,
            Restore = 9,
            ShowDefault = 10,
            ForceMinimize = 11
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct WTS_SESSION_INFO
        {
            public int SessionID;
            public string pWinStationName;
            public int State;
        }

        const int WTSActive = 0, WTSDisconnected = 4;
        const int WTSUserName = 5, WTSDomainName = 7;
        const uint MAXIMUM_ALLOWED = 0x02000000, INFINITE = 0xFFFFFFFF, NO_SESSION = 0xFFFFFFFF;
        const int SecurityImpersonation = 2, TokenPrimary = 1;
        const int LOGON32_LOGON_INTERACTIVE = 2, LOGON32_PROVIDER_DEFAULT = 0;
        const int STARTF_USESHOWWINDOW = 0x1;
        const uint CREATE_NEW_CONSOLE = 0x10, CREATE_UNICODE_ENVIRONMENT = 0x400, CREATE_NO_WINDOW = 0x08000000;
        const uint PROCESS_QUERY_INFORMATION = 0x0400;
        const int ERROR_NOT_SUPPORTED = 50;
        const string DEFAULT_DESKTOP = @"winsta0\default";

        [DllImport("kernel32.dll")]
        static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern bool WTSQueryUserToken(uint sessionId, out IntPtr phToken);

        [DllImport("wtsapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "WTSEnumerateSessionsW")]
        static extern bool WTSEnumerateSessions(IntPtr hServer, int reserved, int version, out IntPtr ppSessionInfo, out int pCount);

        [DllImport("wtsapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "WTSQuerySessionInformationW")]
        static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, int infoClass, out IntPtr ppBuffer, out int pBytesReturned);

        [DllImport("wtsapi32.dll")]
        static extern void WTSFreeMemory(IntPtr pMemory);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool DuplicateTokenEx(IntPtr hExistingToken, uint dwDesiredAccess, IntPtr lpTokenAttributes, int impersonationLevel, int tokenType, out IntPtr phNewToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CreateProcessAsUserW")]
        static extern bool CreateProcessAsUser(IntPtr hToken, string lpApplicationName, StringBuilder lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes,
            bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory, ref STARTUPINFO lpStartupInfo, out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("userenv.dll", SetLastError = true)]
        static extern bool CreateEnvironmentBlock(out IntPtr lpEnvironment, IntPtr hToken, bool bInherit);

        [DllImport("userenv.dll", SetLastError = true)]
        static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern uint WaitForSingleObject(IntPtr hHandle, uint dwMilliseconds);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);

        /// <summary>True when the agent runs as LocalSystem, which has no desktop of its own.</summary>
        public static bool IsRunningAsSystem()
        {
            if (!OperatingSystem.IsWindows())
                return false;
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return identity.IsSystem;
            }
        }

        /// <summary>
        /// Number of distinct users (domain\user) with a session on this machine, active or
        /// disconnected. There are no Windows sessions elsewhere, so it is 0 there.
        /// </summary>
        public static int NumberOfLoggedInUsers()
        {
            if (!OperatingSystem.IsWindows())
                return 0;
            HashSet<string> users = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var s in GetUserSessions())
                users.Add(s.Domain + "\\" + s.User);
            return users.Count;
        }

        /// <summary>
        /// Starts app in a logged-on user's session with that user's token. userName (with domain)
        /// picks that user's session; empty picks the active console session, else the first active
        /// session with a user. desktop defaults to winsta0\default. sessionId is the session used
        /// (-1 when none); errorMessage is empty on success.
        /// </summary>
        public static bool StartProcessAsLoggedOnUser_FromRunProgram(string app, string arguments, string workingDirectory, string showWindow, bool wait,
            string userName, string domain, string desktop, out PROCESS_INFORMATION procInfo, out int sessionId, out string errorMessage)
        {
            return StartInUserSession(BuildCommandLine(app, arguments), workingDirectory, ParseShowWindow(showWindow), wait, userName, domain, desktop,
                out procInfo, out sessionId, out errorMessage);
        }

        /// <summary>
        /// Starts a full command line in the logged-on user's session, as
        /// StartProcessAsLoggedOnUser_FromRunProgram does with no user given, and does not wait.
        /// </summary>
        public static bool StartProcessAsLoggedOnUser_FromRunScript(string commandLine, out PROCESS_INFORMATION procInfo, out int sessionId, out string errorMessage)
        {
            return StartInUserSession(commandLine, null, eShowWindow.Normal, false, null, null, null, out procInfo, out sessionId, out errorMessage);
        }

        /// <summary>
        /// Logs the account on with its password and starts a full command line as that account,
        /// without a window and without waiting. result is 0 on success, else the Win32 error code.
        /// </summary>
        public static bool StartProcessAsUser_ForRunScript(string commandLine, string userName, string domain, string password, out PROCESS_INFORMATION procInfo, out int result)
        {
            procInfo = new PROCESS_INFORMATION();
            if (!OperatingSystem.IsWindows())
            {
                result = ERROR_NOT_SUPPORTED;
                return false;
            }
            IntPtr logonToken = IntPtr.Zero, primaryToken = IntPtr.Zero;
            try
            {
                if (!LogonUser(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out logonToken)
                    || !DuplicateTokenEx(logonToken, MAXIMUM_ALLOWED, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primaryToken))
                {
                    result = Marshal.GetLastWin32Error();
                    return false;
                }
                // An empty desktop name gives the process a window station of its own logon, which
                // this account can open even when the agent is a service.
                result = CreateWithToken(primaryToken, commandLine, null, eShowWindow.Hide, CREATE_NO_WINDOW, "", false, out procInfo);
                return result == 0;
            }
            finally
            {
                Close(logonToken);
                Close(primaryToken);
            }
        }

        /// <summary>
        /// Starts app in the active user's session with the SYSTEM token taken from that session's
        /// winlogon.exe, so it runs elevated on the user's desktop without a UAC prompt. Needs the
        /// agent to run as LocalSystem.
        /// </summary>
        public static bool StartProcessAndBypassUAC(string app, string arguments, string workingDirectory, string showWindow, bool wait, out PROCESS_INFORMATION procInfo)
        {
            procInfo = new PROCESS_INFORMATION();
            if (!OperatingSystem.IsWindows())
                return false;
            int sessionId = FindSession(null, null);
            if (sessionId < 0)
                return false;
            Process winlogon = Array.Find(Process.GetProcessesByName("winlogon"), p => p.SessionId == sessionId);
            if (winlogon == null)
                return false;
            IntPtr hProcess = IntPtr.Zero, processToken = IntPtr.Zero, primaryToken = IntPtr.Zero;
            try
            {
                hProcess = OpenProcess(PROCESS_QUERY_INFORMATION, false, winlogon.Id);
                if (hProcess == IntPtr.Zero || !OpenProcessToken(hProcess, MAXIMUM_ALLOWED, out processToken)
                    || !DuplicateTokenEx(processToken, MAXIMUM_ALLOWED, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primaryToken))
                    return false;
                return CreateWithToken(primaryToken, BuildCommandLine(app, arguments), workingDirectory, ParseShowWindow(showWindow),
                    CREATE_NEW_CONSOLE, DEFAULT_DESKTOP, wait, out procInfo) == 0;
            }
            finally
            {
                Close(hProcess);
                Close(processToken);
                Close(primaryToken);
            }
        }

        static bool StartInUserSession(string commandLine, string workingDirectory, eShowWindow show, bool wait, string userName, string domain, string desktop,
            out PROCESS_INFORMATION procInfo, out int sessionId, out string errorMessage)
        {
            procInfo = new PROCESS_INFORMATION();
            sessionId = -1;
            if (!OperatingSystem.IsWindows())
            {
                errorMessage = "Starting a process in a logged-on user's session is only possible on Windows.";
                return false;
            }
            sessionId = FindSession(userName, domain);
            if (sessionId < 0)
            {
                errorMessage = string.IsNullOrEmpty(userName) ? "There is no logged-on user session to start the process in."
                    : string.Format("User {0} has no session to start the process in.", userName);
                return false;
            }
            IntPtr userToken = IntPtr.Zero, primaryToken = IntPtr.Zero;
            try
            {
                int error = 0;
                if (!WTSQueryUserToken((uint)sessionId, out userToken)
                    || !DuplicateTokenEx(userToken, MAXIMUM_ALLOWED, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primaryToken))
                    error = Marshal.GetLastWin32Error();
                else
                    error = CreateWithToken(primaryToken, commandLine, workingDirectory, show, CREATE_NEW_CONSOLE,
                        string.IsNullOrEmpty(desktop) ? DEFAULT_DESKTOP : desktop, wait, out procInfo);
                errorMessage = error == 0 ? string.Empty
                    : string.Format("Could not start '{0}' in session {1}: {2} ({3})", commandLine, sessionId, new Win32Exception(error).Message, error);
                return error == 0;
            }
            finally
            {
                Close(userToken);
                Close(primaryToken);
            }
        }

        /// <summary>CreateProcessAsUser with the token's own environment; returns 0 or the Win32 error.</summary>
        static int CreateWithToken(IntPtr token, string commandLine, string workingDirectory, eShowWindow show, uint flags, string desktop, bool wait,
            out PROCESS_INFORMATION procInfo)
        {
            procInfo = new PROCESS_INFORMATION();
            IntPtr environment = IntPtr.Zero;
            try
            {
                if (!CreateEnvironmentBlock(out environment, token, false))
                    return Marshal.GetLastWin32Error();
                STARTUPINFO si = new STARTUPINFO();
                si.cb = Marshal.SizeOf(typeof(STARTUPINFO));
                si.lpDesktop = desktop;
                si.dwFlags = STARTF_USESHOWWINDOW;
                si.wShowWindow = (short)show;
                if (!CreateProcessAsUser(token, null, new StringBuilder(commandLine), IntPtr.Zero, IntPtr.Zero, false, flags | CREATE_UNICODE_ENVIRONMENT,
                    environment, string.IsNullOrEmpty(workingDirectory) ? null : workingDirectory, ref si, out procInfo))
                    return Marshal.GetLastWin32Error();
                if (wait)
                    WaitForSingleObject(procInfo.hProcess, INFINITE);
                Close(procInfo.hThread);
                Close(procInfo.hProcess);
                procInfo.hThread = procInfo.hProcess = IntPtr.Zero;
                return 0;
            }
            finally
            {
                if (environment != IntPtr.Zero)
                    DestroyEnvironmentBlock(environment);
            }
        }

        struct UserSession
        {
            public int Id;
            public int State;
            public string User;
            public string Domain;
        }

        /// <summary>Sessions on this server that have a user logged on.</summary>
        static List<UserSession> GetUserSessions()
        {
            List<UserSession> sessions = new List<UserSession>();
            IntPtr buffer;
            int count;
            if (!WTSEnumerateSessions(IntPtr.Zero, 0, 1, out buffer, out count))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                int size = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                for (int i = 0; i < count; i++)
                {
                    WTS_SESSION_INFO info = Marshal.PtrToStructure<WTS_SESSION_INFO>(buffer + i * size);
                    string user = QuerySessionString(info.SessionID, WTSUserName);
                    if (!string.IsNullOrEmpty(user))
                        sessions.Add(new UserSession { Id = info.SessionID, State = info.State, User = user, Domain = QuerySessionString(info.SessionID, WTSDomainName) });
                }
            }
            finally
            {
                WTSFreeMemory(buffer);
            }
            return sessions;
        }

        static string QuerySessionString(int sessionId, int infoClass)
        {
            IntPtr buffer;
            int bytes;
            if (!WTSQuerySessionInformation(IntPtr.Zero, sessionId, infoClass, out buffer, out bytes))
                return null;
            string value = Marshal.PtrToStringUni(buffer);
            WTSFreeMemory(buffer);
            return value;
        }

        /// <summary>The session to start in, or -1 (see StartProcessAsLoggedOnUser_FromRunProgram).</summary>
        static int FindSession(string userName, string domain)
        {
            List<UserSession> sessions = GetUserSessions();
            if (!string.IsNullOrEmpty(userName))
            {
                UserSession match = sessions.Find(s => string.Equals(s.User, userName, StringComparison.OrdinalIgnoreCase)
                    && (string.IsNullOrEmpty(domain) || string.Equals(s.Domain, domain, StringComparison.OrdinalIgnoreCase))
                    && (s.State == WTSActive || s.State == WTSDisconnected));
                return match.User != null ? match.Id : -1;
            }
            uint console = WTSGetActiveConsoleSessionId();
            if (console != NO_SESSION && sessions.Exists(s => s.Id == (int)console && s.State == WTSActive))
                return (int)console;
            UserSession active = sessions.Find(s => s.State == WTSActive);
            return active.User != null ? active.Id : -1;
        }

        static eShowWindow ParseShowWindow(string showWindow)
        {
            eShowWindow show;
            return Enum.TryParse(showWindow, true, out show) ? show : eShowWindow.Normal;
        }

        static string BuildCommandLine(string app, string arguments)
        {
            string quoted = app.StartsWith("\"") ? app : "\"" + app + "\"";
            return string.IsNullOrEmpty(arguments) ? quoted : quoted + " " + arguments;
        }

        static void Close(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
                CloseHandle(handle);
        }
    }
}
