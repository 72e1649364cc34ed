using System.IO;

namespace GVCommon
{
    /// <summary>
    /// Lists one folder level, as full paths. Failures (access denied, a folder that went away)
    /// are thrown to the caller, which skips that folder.
    /// </summary>
    public static class DirectoryManager
    {
        public static string[] GetDirectories(string path, string pattern)
        {
            return Directory.GetDirectories(path, pattern, SearchOption.TopDirectoryOnly);
        }

        public static string[] GetFiles(string path, string pattern)
        {
            return Directory.GetFiles(path, pattern, SearchOption.TopDirectoryOnly);
        }
    }
}
