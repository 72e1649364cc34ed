/*
 * Shows a message box in the Remote Desktop sessions of a server through the wtsapi32 native
 * functions and records each session's reply. Both send methods open a server handle, enumerate
 * the session array, and read each session's user, domain and connection state with
 * WTSQuerySessionInformation. They close the handle in finally. SendMessageToLoggedInUsers
 * messages every active session one after another, while SendMessagesToAllUsersAsync first filters
 * active sessions by user name, then sends to them in parallel tasks and waits for all before
 * collecting results. Both append one SendMessageResult per message sent to userResponses, which
 * the shown code never clears, so results accumulate across calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;

namespace PolicyExecutor
{
    public class WTSUtil
    {
        /// <summary>
        /// Shared by both send methods; entries from the parallel method are added only after all
        /// tasks finish, on the calling thread.
        /// </summary>
        public List<SendMessageResult> userResponses = new List<SendMessageResult>();
        /// <summary>
        /// Sequential layout mirrors the native session record so Marshal.PtrToStructure can read
        /// each element of the array WTSEnumerateSessions returns; field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WTS_SESSION_INFO
        {
            public int SessionID;
            /// <summary>
            /// Read as an ANSI string pointer, matching the ANSI form of the enumeration call.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pWinStationName;
            public WTS_CONNECTSTATE_CLASS State;
        }

        /// <summary>
        /// Explicit values must match the native information classes, since the number is passed
        /// straight to WTSQuerySessionInformation.
        /// </summary>
        public enum WTS_INFO_CLASS
        {
            WTSInitialProgram = 0,
            WTSApplicationName = 1,
            WTSWorkingDirectory = 2,
            WTSOEMId = 3,
            WTSSessionId = 4,
            WTSUserName = 5,
            WTSWinStationName = 6,
            WTSDomainName = 7,
            WTSConnectState = 8,
            WTSClientBuildNumber = 9,
            WTSClientName = 10,
            WTSClientDirectory = 11,
            WTSClientProductId = 12,
            WTSClientHardwareId = 13,
            WTSClientAddress = 14,
            WTSClientDisplay = 15,
            WTSClientProtocolType = 16,
        }

        public enum WTS_CONNECTSTATE_CLASS
        {
            /// <summary>
            /// First member, so its value is 0; the send methods compare the state read from native
            /// memory against 0 to find active sessions.
            /// </summary>
            WTSActive,
            WTSConnected,
            WTSConnectQuery,
            WTSShadow,
            WTSDisconnected,
            WTSIdle,
            WTSListen,
            WTSReset,
            WTSDown,
            WTSInit,
        }
        /// <summary>
        /// One entry per attempted message: Response holds the reply code WTSSendMessage returned,
        /// and errorMessage is a success text or the Win32 error number.
        /// </summary>
        public class SendMessageResult
        {
            public bool successfulExecution;
            public int Response;
            public string UserName;
            public string errorMessage;
        }

        /// <summary>
        /// Per-task state object, passed to Task.Factory.StartNew, filled inside the task and read
        /// back through Task.AsyncState after WaitAll.
        /// </summary>
        public class SendMessageDataAsync
        {
            public bool successfulExecution;
            public int Response;
            public string UserName;
            public IntPtr serverHandle;
            public WTS_SESSION_INFO sessionInfo;
            public string lastErrorMessage;
        }
        [DllImport("wtsapi32.dll",EntryPoint = "WTSOpenServer")]
        static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)]string pServerName);
        [DllImport("wtsapi32.dll",EntryPoint = "WTSCloseServer")]
        static extern void WTSCloseServer(IntPtr hServer);
        /// <summary>
        /// Declared without a CharSet, so the runtime binds the ANSI entry point; the session array
        /// it allocates is released with WTSFreeMemory.
        /// </summary>
        [DllImport("wtsapi32.dll",EntryPoint = "WTSEnumerateSessions")]
        static extern int WTSEnumerateSessions
            (
            IntPtr hServer,
            [MarshalAs(UnmanagedType.U4)]
            int Reserved,
            [MarshalAs(UnmanagedType.U4)]
            int Version,
            ref IntPtr ppSessionInfo,
            [MarshalAs(UnmanagedType.U4)]
            ref int pCount
            );
        [DllImport("wtsapi32.dll",EntryPoint = "WTSFreeMemory")]
        static extern void WTSFreeMemory(IntPtr pMemory);
        /// <summary>
        /// Same ANSI binding; each call allocates a buffer returned in ppBuffer, hence the
        /// PtrToStringAnsi reads and WTSFreeMemory calls.
        /// </summary>
        [DllImport("Wtsapi32.dll",EntryPoint = "WTSQuerySessionInformation")]
        static extern bool WTSQuerySessionInformation
            (
            IntPtr hServer,
            int sessionId,
            WTS_INFO_CLASS wtsInfoClass,
            out IntPtr ppBuffer,
            out uint pBytesReturned
            );
        /// <summary>
        /// Bound to the Unicode entry point, so the length arguments are byte counts of UTF-16
        /// text; SetLastError lets Marshal.GetLastWin32Error report why a send failed.
        /// </summary>
        [DllImport("wtsapi32.dll",SetLastError =true,CharSet = CharSet.Unicode,EntryPoint = "WTSSendMessage")]
        static extern bool WTSSendMessage
            (
            IntPtr hServer,
            [MarshalAs(UnmanagedType.I4)] int SessionId,
            String pTitle,
            [MarshalAs(UnmanagedType.U4)] int TitleLength,
            String pMessage,
            [MarshalAs(UnmanagedType.U4)] int MessageLength,
            [MarshalAs(UnmanagedType.U4)] int Style,
            [MarshalAs(UnmanagedType.U4)] int Timeout,
            [MarshalAs(UnmanagedType.U4)] out int pResponse,
            bool bWait
            );

        /// <summary>
        /// Returns the native handle that every other call here takes; it is passed to CloseServer
        /// when done.
        /// </summary>
        public IntPtr OpenServer(string Name)
        {
            IntPtr server = WTSOpenServer(Name);
            return server;
        }
        public void CloseServer(IntPtr ServerHandle)
        {
            WTSCloseServer(ServerHandle);
        }

        public void SendMessageToLoggedInUsers(string ServerName, string UserName, string Title, string Prompt, int wait, int style)
        {
            IntPtr server = IntPtr.Zero;
            List<string> ret = new List<string>();
            server = OpenServer(ServerName);
            try
            {
                IntPtr sesionInfo = IntPtr.Zero;
                Int32 sessionCount = 0;

                // Reserved must be 0 and Version 1; a nonzero return means success, and
                // sessionCount then holds the number of records.
                Int32 sesionOK = WTSEnumerateSessions(server, 0, 1, ref sesionInfo, ref sessionCount);
                Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                // current walks the native array as a raw address, advanced by one record size per
                // session.
                Int64 current = sesionInfo.ToInt64();
                UInt32 bytes =0;

                if(sesionOK !=0)
                {
                    for (Int32 i=0;i < sessionCount;i++)
                    {
                        WTS_SESSION_INFO sessionObj = (WTS_SESSION_INFO)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFO));
                        current += dataSize;
                        IntPtr userState = IntPtr.Zero;
                        IntPtr userPointer = IntPtr.Zero;
                        IntPtr domainPointer = IntPtr.Zero;
                        WTSQuerySessionInformation(server, sessionObj.SessionID, WTS_INFO_CLASS.WTSUserName, out userPointer, out bytes);
                        WTSQuerySessionInformation(server, sessionObj.SessionID, WTS_INFO_CLASS.WTSDomainName, out domainPointer, out bytes);
                        // Only the state query's result is checked; a failed or empty answer maps
                        // to -1, which never equals the active value 0.
                        bool stateOK = WTSQuerySessionInformation(server, sessionObj.SessionID, WTS_INFO_CLASS.WTSConnectState, out userState, out bytes);
                        string GotUserName = Marshal.PtrToStringAnsi(userPointer);
                        int WTSState = (stateOK && userState != IntPtr.Zero) ? Marshal.ReadInt32(userState) : -1;

                        if (WTSState == 0)
                        {
                            int response;
                            // Title.Length * 2 is the UTF-16 byte length, e.g. a 5-character title
                            // passes 10; with bWait true the call blocks until the user answers or
                            // wait runs out.
                            bool success = WTSSendMessage(server, sessionObj.SessionID, Title, Title.Length * 2, Prompt, Prompt.Length * 2, style, wait, out response, true);
                            string errorMessage = "Success - 0";
                            if (!success)
                            {
                                // Read right after the failed call, before another native call can
                                // overwrite the last error.
                                int error = Marshal.GetLastWin32Error();
                                errorMessage = string.Format("WTSSendMessage Failed: - {0}", error);
                            }
                            userResponses.Add(new SendMessageResult()
                            {
                                Response = response,
                                UserName = GotUserName,
                                successfulExecution = success,
                                errorMessage = errorMessage
                            });
                        }
                        // Printed before the buffers are freed, because PtrToStringAnsi reads them
                        // here.
                        Console.WriteLine("Domain and User: " + Marshal.PtrToStringAnsi(domainPointer) + "\\" + Marshal.PtrToStringAnsi(userPointer));
                        WTSFreeMemory(userPointer);
                        WTSFreeMemory(domainPointer);
                    }
                    // Freed only after the loop, since each record was copied out of this array as
                    // it was read.
                    WTSFreeMemory(sesionInfo);
                }
            }
            finally
            {
                // Runs even if marshaling throws, so the server handle is closed on every exit.
                CloseServer(server);
            }
        }

        public void SendMessagesToAllUsersAsync(string ServerName, string UserName, string Title, string Prompt, int wait, int style)
        {
            IntPtr server = IntPtr.Zero;
            List<string> ret = new List<string>();
            server = OpenServer(ServerName);
            try
            {
                IntPtr sesionInfo = IntPtr.Zero;
                IntPtr userPtr = IntPtr.Zero;
                IntPtr domainPtr = IntPtr.Zero;
                Int32 sessionCount = 0;

                Int32 sesionOK = WTSEnumerateSessions(server, 0, 1, ref sesionInfo, ref sessionCount);
                Int32 dataSize = Marshal.SizeOf(typeof(WTS_SESSION_INFO));
                Int64 current = sesionInfo.ToInt64();
                UInt32 bytes = 0;

                if (sesionOK != 0)
                {
                    List<WTS_SESSION_INFO> Sessions = new List<WTS_SESSION_INFO>();

                    for (Int32 i = 0; i < sessionCount; i++)
                    {
                        WTS_SESSION_INFO sessionInfo = (WTS_SESSION_INFO)Marshal.PtrToStructure((System.IntPtr)current, typeof(WTS_SESSION_INFO));
                        current += dataSize;
                        WTSQuerySessionInformation(server, sessionInfo.SessionID, WTS_INFO_CLASS.WTSUserName, out userPtr, out bytes);
                        WTSQuerySessionInformation(server, sessionInfo.SessionID, WTS_INFO_CLASS.WTSDomainName, out domainPtr, out bytes);
                        IntPtr WTSStatePtr = IntPtr.Zero;
                        bool stateOK = WTSQuerySessionInformation(server, sessionInfo.SessionID, WTS_INFO_CLASS.WTSConnectState, out WTSStatePtr, out bytes);
                        string u = Marshal.PtrToStringAnsi(userPtr);
                        int wts = (stateOK && WTSStatePtr != IntPtr.Zero) ? Marshal.ReadInt32(WTSStatePtr) : -1;

                        // A session is kept only if it has a user name, is active, and either no
                        // UserName filter was given or the names match ignoring case, e.g. filter
                        // ADMIN keeps user admin; an empty u passes this test but fails the inner
                        // one.
                        if (String.IsNullOrEmpty(UserName) || String.IsNullOrEmpty(u) || String.Compare(UserName, u, true) == 0)
                        {
                            if ((!String.IsNullOrEmpty(u)) && wts == 0)
                            {
                                Sessions.Add(sessionInfo);
                            }
                        }
                    }
                    //Start Tasks in the background
                    Task[] taskArray = new Task[Sessions.Count];
                    //Send Message Tasks
                    for (int i = 0; i < taskArray.Length; i++)
                    {
                        // Each task gets its own state object carrying one session, so tasks write
                        // no shared result fields; with bWait true every task blocks on its
                        // message box, so all prompts show at once rather than in turn.
                        taskArray[i] = Task.Factory.StartNew((obj) =>
                        {
                            SendMessageDataAsync value = obj as SendMessageDataAsync;
                            if (value == null)
                            {
                                return;
                            }
                            
                            //Update the Username using the ID
                            IntPtr userPointer = IntPtr.Zero;
                            // The user name is queried again by session ID inside the task, and
                            // its buffer freed right after reading.
                            WTSQuerySessionInformation(server, value.sessionInfo.SessionID, WTS_INFO_CLASS.WTSUserName, out userPointer, out bytes);
                            string GotUserName = Marshal.PtrToStringAnsi(userPointer);
                            WTSFreeMemory(userPointer);

                            //Attempt to send message
                            int response;
                            bool success = WTSSendMessage(server, value.sessionInfo.SessionID, Title, Title.Length * 2, Prompt, Prompt.Length * 2, style, wait, out response, true);

                            value.UserName = GotUserName;
                            value.successfulExecution = success;

                            if (!value.successfulExecution)
                            {
                                // Taken on the task's own thread right after the failed call,
                                // since the last error is kept per thread.
                                int error = Marshal.GetLastWin32Error();
                                value.lastErrorMessage = string.Format("WTSSendMessage Failed: - {0}",error);
                            }

                            value.Response = response;
                            
                                                       
                        }, new SendMessageDataAsync() { sessionInfo = Sessions[i],serverHandle = server });
                    }

                    //Wait for all the tasks to finish, if not the memory pointers will be lost and no sessions detected
                    Task.WaitAll(taskArray);

                    // Results are read in task order, which follows the filtered session order.
                    foreach (var value in taskArray)
                    {
                        SendMessageDataAsync status = (value.AsyncState as SendMessageDataAsync);
                        if (status != null)
                        {
                            // A null message means the send succeeded, so the success text is
                            // filled in here.
                            if (status.lastErrorMessage == null)
                            {
                                status.lastErrorMessage = "WTSSendMessage Success";
                            }
                            userResponses.Add(new SendMessageResult()
                            {
                                Response = status.Response,
                                UserName = status.UserName,
                                successfulExecution = status.successfulExecution,
                                errorMessage = status.lastErrorMessage
                            });
                        }
                    }
                    WTSFreeMemory(userPtr);
                    WTSFreeMemory(domainPtr);
                }
                // The needed records were already copied into Sessions, so the native array can go
                // once the tasks are done.
                WTSFreeMemory(sesionInfo);
            }
            finally
            {
                // On the normal path this runs after WaitAll, so no task still uses the handle
                // when it closes.
                CloseServer(server);
            }
        }

    }
}
