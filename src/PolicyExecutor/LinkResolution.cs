using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace PolicyExecutor
{
    /// <summary>Reads the target of a shell shortcut (.lnk) through the ShellLink COM object.</summary>
    public static class LinkResolution
    {
        [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IShellLinkW
        {
            // Only GetPath is called; it is the first method of the interface.
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
        }

        static readonly Guid CLSID_ShellLink = new Guid("00021401-0000-0000-C000-000000000046");
        const int STGM_READ = 0;
        const int MAX_PATH_LONG = 32767;

        /// <summary>
        /// The path the shortcut points to. A shortcut without a file-system target (for example
        /// to a shell folder), and any .lnk on a system without the Windows shell, gives back the
        /// shortcut's own path.
        /// </summary>
        public static string ResolveShortcut(string shortcutPath)
        {
            if (!OperatingSystem.IsWindows())
                return shortcutPath;
            object link = Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_ShellLink, true));
            try
            {
                ((IPersistFile)link).Load(shortcutPath, STGM_READ);
                StringBuilder target = new StringBuilder(MAX_PATH_LONG);
                ((IShellLinkW)link).GetPath(target, target.Capacity, IntPtr.Zero, 0);
                return target.Length > 0 ? target.ToString() : shortcutPath;
            }
            finally
            {
                Marshal.FinalReleaseComObject(link);
            }
        }
    }
}
