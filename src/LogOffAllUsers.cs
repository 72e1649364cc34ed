/*
 * Declares Windows Terminal Services interop and a helper that logs off every session on the local
 * machine, plus a script activity. The helper's LogOffAllUsers opens a server handle for the
 * machine name and asks GetSessionIDs for the session list. It then calls WTSLogoffSession on each
 * session with waiting enabled and closes the handle in a finally block. The LogOffAllUsers
 * activity passes only its inherited Result output to ExecuteDebug.
 */
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using static WTSUtil;
    public class LogOffAllUsersHelper
    {
        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern bool WTSLogoffSession(IntPtr hServer, int SessionId, bool bWait);

        [DllImport("Wtsapi32.dll")]
        static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)] String pServerName);

        [DllImport("wtsapi32.dll")]
        static extern void WTSCloseServer(IntPtr hServer);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern int WTSEnumerateSessions(IntPtr hServer, [MarshalAs(UnmanagedType.U4)] Int32 Reserved, [MarshalAs(UnmanagedType.U4)] Int32 Version, ref IntPtr ppSessionInfo, [MarshalAs(UnmanagedType.U4)] ref Int32 pCount);

        [DllImport("wtsapi32.dll")]
        static extern void WTSFreeMemory(IntPtr pMemory);

        /// <summary>
        /// Walks the unmanaged array that WTSEnumerateSessions fills: current starts at the array
        /// address and advances by the marshaled structure size. With a 24-byte entry, the second
        /// and third sessions are read at offsets 24 and 48. Returns an empty list when the call
        /// reports zero, and frees the array only after a successful call.
        /// </summary>
        internal static List<int> GetSessionIDs(IntPtr server)
        {
            List<int> sessionIds = new List<int>();
            IntPtr pSessionInfo = IntPtr.Zero;
            Int32 iCount = 0;
            // Reserved is 0 and Version is 1, the values the function expects.
            Int32 rslt = WTSEnumerateSessions(server, 0, 1, ref pSessionInfo, ref iCount);
            Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
            Int64 current = (Int64)pSessionInfo;
            if (rslt != 0)
            {
                for (int i = 0; i < iCount; i++)
                {
                    WTS_SESSION_INFO si = (WTS_SESSION_INFO)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFO));
                    current += dataSize;
                    sessionIds.Add(si.SessionID);
                }
                WTSFreeMemory(pSessionInfo);
            }
            return sessionIds;
        }

        public static void LogOffAllUsers()
        {
            IntPtr server = WTSOpenServer(Environment.MachineName);
            try
            {
                List<int> sessionIds = GetSessionIDs(server);
                foreach (int sessionId in sessionIds)
                {
                    // bWait true makes each logoff return only after that session has been logged
                    // off, before the next one starts.
                    WTSLogoffSession(server, sessionId, true);
                }
            }
            finally
            {
                WTSCloseServer(server);
            }
        }

    }


    public sealed class LogOffAllUsers : ScriptActivity
    {
        public LogOffAllUsers()
        {
            DisplayName = Activity_ResourceText.LogOffAllUsers_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(args);
        }
    }
}
