using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace PolicyExecutor.Utils
{
    /// <summary>Operating-system and bitness probes.</summary>
    public static class OSDetection
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

        /// <summary>Windows Vista / Server 2008 (NT 6.0) or later; false on other systems.</summary>
        public static bool isVistaOrAbove()
        {
            return OperatingSystem.IsWindowsVersionAtLeast(6);
        }

        /// <summary>True when the given process runs as 64-bit code.</summary>
        public static bool Is64BitProc(Process process)
        {
            if (process.Id == Environment.ProcessId)
                return Environment.Is64BitProcess;
            if (OperatingSystem.IsWindows())
            {
                // On 64-bit Windows a 32-bit process runs under WOW64.
                bool wow64;
                if (!Environment.Is64BitOperatingSystem)
                    return false;
                if (!IsWow64Process(process.Handle, out wow64))
                    throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
                return !wow64;
            }
            // Elsewhere the class byte of the executable's ELF header says it (2 = 64-bit).
            using (FileStream exe = File.OpenRead("/proc/" + process.Id + "/exe"))
            {
                byte[] header = new byte[5];
                return exe.Read(header, 0, 5) == 5 && header[0] == 0x7F && header[4] == 2;
            }
        }

        /// <summary>True when the system is 64-bit, so a 64-bit PowerShell can be started on it.</summary>
        public static bool IsWin64BitOS(OperatingSystem os)
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
