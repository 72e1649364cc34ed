using System;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// What the Backup activity archives and how: filters, folders, size (KB) and date windows,
    /// recursion depth and the archive's name and folder; Files and Folders count what was added.
    /// </summary>
    public class ArchiveSettings
    {
        public List<string> FileExtensionFilters { get; set; }
        public List<string> FoldersToBackUp { get; set; }
        public bool ExcludeFileExtensionFilters { get; set; }
        public bool IncludeFileExtensionFilters { get; set; }
        public bool FilterByCreated { get; set; }
        public bool FilterByLastModified { get; set; }
        public bool FilterByLastAccessed { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IncludeBetweenSize { get; set; }
        public int? MinSize { get; set; }
        public int? MaxSize { get; set; }
        public int? RecursionDepth { get; set; }
        public string ArchiveName { get; set; }
        public string OutputDirectory { get; set; }
        public bool AppendComputerName { get; set; }
        public bool AppendCurrentDate { get; set; }
        public int Files { get; set; }
        public int Folders { get; set; }
    }
}
