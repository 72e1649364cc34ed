// Stand-in for the ZetaLongPaths library (not served here), written for this project: only the members FindFilesHelper and the catalogue scripts use (FullName, Length, CreationTime, LastWriteTime, ToString as the full name), handing on to System.IO.
using System;
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpDirectoryInfo
    {
        private readonly DirectoryInfo info;

        public ZlpDirectoryInfo(string path)
        {
            info = new DirectoryInfo(path);
        }

        public bool Exists
        {
            get { return info.Exists; }
        }

        public ZlpFileInfo[] GetFiles(string searchPattern, SearchOption searchOption)
        {
            return Array.ConvertAll(info.GetFiles(searchPattern, searchOption), f => new ZlpFileInfo(f));
        }
    }

    public class ZlpFileInfo
    {
        private readonly FileInfo info;

        internal ZlpFileInfo(FileInfo info)
        {
            this.info = info;
        }

        public string FullName
        {
            get { return info.FullName; }
        }

        public long Length
        {
            get { return info.Length; }
        }

        public DateTime CreationTime
        {
            get { return info.CreationTime; }
        }

        public DateTime LastWriteTime
        {
            get { return info.LastWriteTime; }
        }

        public override string ToString()
        {
            return info.FullName;
        }
    }

    public static class ZlpIOHelper
    {
        public static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public static void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }
    }
}
