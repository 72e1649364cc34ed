namespace PolicyExecutor
{
    /// <summary>
    /// Information about file/folder.
    /// </summary>
    public class FileListInfo
    {
        /// <summary>
        /// Directory path of file/folder
        /// </summary>
        public string Directory
        {
            get;
            set;
        }

        /// <summary>
        ///  Name of file/folder
        /// </summary>
        public string Name
        {
            get;
            set;
        }
    }
}
