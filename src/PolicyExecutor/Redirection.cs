using System;
using System.Runtime.InteropServices;

namespace PolicyExecutor
{
    /// <summary>
    /// WOW64 file-system redirection for the calling thread. Only a 32-bit process on 64-bit
    /// Windows is redirected (system32 to SysWOW64); everywhere else there is nothing to turn off,
    /// and the methods do nothing and return false.
    /// </summary>
    public static class Redirection
    {
        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "Wow64DisableWow64FsRedirection")]
        static extern bool NativeDisable(ref IntPtr oldValue);

        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "Wow64RevertWow64FsRedirection")]
        static extern bool NativeRevert(IntPtr oldValue);

        /// <summary>True for a 32-bit process on 64-bit Windows.</summary>
        public static bool RequiresRedirection()
        {
            return OperatingSystem.IsWindows() && Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess;
        }

        /// <summary>Turns redirection off for this thread; oldValue is what RevertRedirection needs.</summary>
        public static bool Wow64DisableWow64FsRedirection(ref IntPtr oldValue)
        {
            return RequiresRedirection() && NativeDisable(ref oldValue);
        }

        /// <summary>Turns redirection back on with the value Wow64DisableWow64FsRedirection gave.</summary>
        public static bool RevertRedirection(ref IntPtr oldValue)
        {
            if (!RequiresRedirection() || !NativeRevert(oldValue))
                return false;
            oldValue = IntPtr.Zero;
            return true;
        }

        /// <summary>
        /// Turns redirection off for the calling thread and leaves it off (used by the script that
        /// starts the 64-bit PowerShell from system32). True when it was turned off.
        /// </summary>
        public static bool DisableRedirection()
        {
            IntPtr oldValue = IntPtr.Zero;
            return Wow64DisableWow64FsRedirection(ref oldValue);
        }
    }
}
