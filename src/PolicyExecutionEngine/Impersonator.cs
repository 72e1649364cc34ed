/*
 * Switches the calling thread to another Windows identity and reports failures through two
 * exception types. BeginImpersonation first drops any current impersonation. It then gets a token,
 * either by duplicating the process identity or by an interactive LogonUser. Next it loads that
 * user's profile, impersonates the duplicate token and keeps a WindowsIdentity for it.
 * UndoImpersonation and Dispose revert with RevertToSelf once that identity is set. Every error
 * inside BeginImpersonation reaches the caller wrapped in ImpersonatorFailedException, including
 * profile warnings raised after impersonation has begun.
 */
using System;
// import for specific function for the project
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.ComponentModel;


namespace PolicyExecutionEngine
{
    // policy specific exception could indicate impersonator failed or retriving profile info failed
    // so user could choose what to do next time

    public class ImpersonatorFailedException : Exception
    {
        public ImpersonatorFailedException()
        {
        }

        public ImpersonatorFailedException(string message)
            : base(message)
        {
        }

        public ImpersonatorFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    // policy specific exception could indicate impersonator failed or retriving profile info failed
    // so user could choose what to do next time
    public class LoadProfileFailedWarningException : Exception
    {
        public LoadProfileFailedWarningException()
        {
        }

        public LoadProfileFailedWarningException(string message)
            : base(message)
        {
        }

        public LoadProfileFailedWarningException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }


    /// <summary>
    /// Call one BeginImpersonation overload, then Dispose or UndoImpersonation. A profile warning
    /// is thrown only after ImpersonateLoggedOnUser has succeeded, so the thread may be
    /// impersonating even when BeginImpersonation throws, and Dispose still reverts it.
    /// </summary>
    public class Impersonator : IDisposable
    {
        #region Constants

        const int LOGON32_LOGON_INTERACTIVE = 2;
        const int LOGON32_LOGON_NETWORK = 3;
        const int LOGON32_LOGON_NEW_CREDENTIALS = 9;
		const int LOGON32_PROVIDER_DEFAULT = 0;

		#endregion

		#region Structures

		/// <summary>
		/// Laid out field by field for the native LoadUserProfile call. dwSize must hold the
		/// marshalled size of the struct, and hProfile receives the loaded profile handle.
		/// </summary>
		public struct ProfileInfo
		{
			public Int32 dwSize;
			public Int32 dwFlags;
			public String lpUserName;
			public String lpProfilePath;
			public String lpDefaultPath;
			public String lpServerName;
			public String lpPolicyPath;
			public IntPtr hProfile;
		}

		#endregion

		#region DLL imports

		[DllImport("advapi32.dll")]
		public static extern int RegDisablePredefinedCache();

		[DllImport("kernel32.dll")]
		static extern uint WTSGetActiveConsoleSessionId();

		[DllImport("wtsapi32.dll", SetLastError = true)]
		static extern bool WTSQueryUserToken(uint sessionId, ref IntPtr Token);

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern int LogonUser(
			String lpszUserName,
			String lpszDomain,
			String lpszPassword,
			int dwLogonType,
			int dwLogonProvider,
			out IntPtr phToken
		);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern int DuplicateToken(
			IntPtr hToken,
			int impersonationLevel,
			ref IntPtr hNewToken
		);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool RevertToSelf();

		[DllImport("advapi32.dll", SetLastError = true)]
		static extern bool ImpersonateLoggedOnUser(IntPtr hToken);

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		[return: MarshalAs(UnmanagedType.Bool)]
		static extern bool CloseHandle(IntPtr handle);

		[DllImport("userenv.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern bool LoadUserProfile(
			IntPtr hToken, ref ProfileInfo lbPRofileInfo);

		#region Class initialization

        /// <summary>
        /// True when the current process identity is in the local Administrators role; no logon is
        /// attempted.
        /// </summary>
        public static bool CanUserImpersonate()
        {
            WindowsPrincipal userPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

            return userPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }
		#endregion
        #endregion

        /// <summary>
        /// Logs the given account on interactively and checks that identity for the Administrators
        /// role. A failed logon throws AuthenticationException naming the user, rather than
        /// returning false.
        /// </summary>
        public static bool CanUserImpersonate(String userName, String domainName, String password)
        {
            IntPtr userToken = new System.IntPtr(0);

            int logonResult = LogonUser(
                    userName,
                    domainName,
                    password,
                    LOGON32_LOGON_INTERACTIVE,
                    LOGON32_PROVIDER_DEFAULT,
                    out userToken);

            if (logonResult != 0)
            {
                WindowsPrincipal userPrincipal = new WindowsPrincipal(new WindowsIdentity(userToken));
                return userPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            else
                throw new AuthenticationException(String.Format("Could not log in as user {0}", userName));

        }




        #region Private variables
        /// <summary>
        /// Identity of the duplicated token. It is set only after ImpersonateLoggedOnUser succeeds,
        /// and UndoImpersonation reverts only when it is set.
        /// </summary>
        private WindowsIdentity impersonationContext;
        #endregion

        #region Public methods

        public Impersonator()
        {
        }
        /// <summary>
        /// The credentials are used only when bUseCurrentLoggedOnUser is false; otherwise the
        /// process's own identity is duplicated.
        /// </summary>
        public void BeginImpersonation(String userName, String domainName, String password, bool bUseCurrentLoggedOnUser)
        {
            try
            {
                ImpersonateValidUser(userName, domainName, password, bUseCurrentLoggedOnUser);
            }
            catch (Exception e)
            {
                throw new ImpersonatorFailedException("Impersonator failed", e);
            }
          
        }
        /// <summary>
        /// Passes empty credentials. With bUseCurrentLoggedOnUser false, LogonUser is tried with
        /// empty strings and its failure comes back wrapped.
        /// </summary>
        public void BeginImpersonation(bool bUseCurrentLoggedOnUser)
        {
            try
            {
                ImpersonateValidUser("", "", "", bUseCurrentLoggedOnUser);
            }
            catch (Exception e)
            {
                throw new ImpersonatorFailedException("Impersonator failed", e);
            }

        }
 
        /// <summary>
        /// Reverts whenever an identity has been set. impersonationContext is not cleared
        /// afterwards, so each later call reverts again.
        /// </summary>
        public void UndoImpersonation()
        {
            if (impersonationContext != null)
            {
                RevertToSelf();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            UndoImpersonation();
        }

        #endregion
        #endregion

        /// <summary>
        /// The order of steps matters. Caching is turned off and any existing impersonation is
        /// dropped before tokens are made. The profile is loaded before impersonating. The two
        /// warning checks run only after the thread is impersonating, so a warning never undoes the
        /// impersonation.
        /// </summary>
        private void ImpersonateValidUser(String userName, String domain, String password, bool bUseCurrentLoggedOnUser)
        {
            WindowsIdentity tempWindowsIdentity = null;
            WindowsIdentity currentIdentity = null;
            IntPtr userToken = IntPtr.Zero;
            IntPtr tokenDuplicate = IntPtr.Zero;

            try
            {
                // Disable impersonate would use user profile to find out which user ran the process
                // i.e. would use WindowsProfile to copy to User , which would erase the profile in context, so disable it
                int testresult = RegDisablePredefinedCache();

                // If reverting fails, the call ends with the last Win32 error before any token is
                // made.
                if (RevertToSelf())
                {
                    // this is enough for localsystem to use the same account
                    if (bUseCurrentLoggedOnUser)
                    {
                        // In this path userToken stays zero, so the profile below is loaded with
                        // the current identity's token.
                        currentIdentity = WindowsIdentity.GetCurrent();
                        // The duplicate, not the original token, is the one impersonated later. A
                        // zero result means failure, and the last error is thrown.
                        if (DuplicateToken(currentIdentity.Token, 2, ref tokenDuplicate) == 0)
                        {
                            throw new Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }
                    else
                    {
                        // LogonUser returns nonzero on success. On failure its last error is
                        // thrown, and no token is left to close.
                        if (LogonUser(userName, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, out userToken) != 0)
                        {
                            if (DuplicateToken(userToken, 2, ref tokenDuplicate) == 0)
                            {
                                throw new Win32Exception(Marshal.GetLastWin32Error());
                            }
                           
                            // The token that is passed to the following constructor must
                            // be a primary token in order to use it for impersonation.
                        }
                        else
                        {
                            // Otherwise, indicate that authentication failed.
                          throw new Win32Exception(Marshal.GetLastWin32Error());
                        }
                    }
                     
                        ProfileInfo pi = new ProfileInfo();
                        pi.dwSize = Marshal.SizeOf(pi);
                        pi.lpUserName = userName;
                        // On the current-user path, lpUserName holds whatever name was passed,
                        // which is empty when called from the one-argument BeginImpersonation.
                        pi.dwFlags = 1;
                        // policy specific action, so it will have a unique function
                       bool loadPResult =  LoadUserProfile(bUseCurrentLoggedOnUser ? currentIdentity.Token : userToken, ref pi);
                        // Keeps currentIdentity reachable until LoadUserProfile has returned, so
                        // its Token handle is not released by the garbage collector during the
                        // native call.
                        GC.KeepAlive(currentIdentity);
                        
                        

                        tempWindowsIdentity = new WindowsIdentity(tokenDuplicate);

                        // impersonationContext is set only when ImpersonateLoggedOnUser succeeds.
                        // Otherwise the last error is thrown, and UndoImpersonation does nothing.
                        impersonationContext = ImpersonateLoggedOnUser(tokenDuplicate) ? tempWindowsIdentity : throw new Win32Exception(Marshal.GetLastWin32Error());

                        // Both checks come after impersonation has begun, so these warnings leave
                        // the thread impersonating. BeginImpersonation wraps them in
                        // ImpersonatorFailedException.
                        if (!loadPResult)
                        {
                            throw new LoadProfileFailedWarningException("LoadUserProfile() failed ");
                        }
                        // testresult holds RegDisablePredefinedCache's return value, and any
                        // nonzero value is reported as a warning.
                        if (testresult != 0)
                        {
                            throw new LoadProfileFailedWarningException("RegDisablePredefinedCache() failed ");
                        }
                    
                
                }
                else
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

            }
            finally
            {
                // Both handles are closed on success and on failure alike. A nonzero value means
                // the handle was opened above.
                if (IntPtr.Zero != userToken)
                {
                    CloseHandle(userToken);
                }
                if (IntPtr.Zero != tokenDuplicate)
                {
                    CloseHandle(tokenDuplicate);
                }
            }
        }
    }
}
