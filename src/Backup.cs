/*
 * Backs up a set of folders into one zip file as a workflow activity. CacheMetadata checks the
 * configured values. Execute gathers the run-time values into a positional argument list,
 * GetArchiveSettings turns that list into an ArchiveSettings object, and CreateArchive names the
 * zip, walks each folder through ArchiveFolder and filters each file with CanArchiveFile. The one
 * ArchiveSettings object is shared along that path and collects the folder and file counts, which
 * Execute writes into the output entries before passing the list to ExecuteAppLoader. A failure
 * inside that block is reported through Result and ResultString rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GVCommon;
using System.Activities;
using System.IO;
using System.IO.Compression;
using CloudSAAS.Shared.Model;
using ZetaLongPaths;
using Microsoft.VisualBasic.FileIO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using log4net;
using System.Activities.Validation;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;

namespace PolicyExecutor
{
    public class Backup : ScriptActivity
    {
        /// <summary>
        /// Divisor that turns FileInfo.Length bytes into whole kilobytes for the MinSize/MaxSize
        /// filter.
        /// </summary>
        private const int BytesInKiloByte = 1024;

        #region Constructor

        /// <summary>
        /// With these defaults, only the starting folders and their direct subfolders are archived,
        /// the current date is appended to the name, and size and date filtering are off. Exclude
        /// mode is on for extension filters, so an empty filter list excludes nothing.
        /// RecursionDepth_DisplayArg gets the same "1" because CacheMetadata validates that string,
        /// not the InArgument.
        /// </summary>
        public Backup()
        {
            //Set defaults
            this.ExcludeFileFilters = new InArgument<string>("True");
            this.IncludeFilesCreatedBetweenDates = new InArgument<string>("True");
            this.EnableDateFilters = new InArgument<string>("False");
            this.IncludeFilesBetweenSizes = new InArgument<string>("False");
            this.IncludeFileFilters = new InArgument<string>("False");
            this.RecursionDepth_DisplayArg = "1";
            this.RecursionDepth = new InArgument<string>("1");
            this.AppendComputerName = new InArgument<string>("False");
            this.AppendCurrentDate = new InArgument<string>("True");
        }   // end of Constructor()

        #endregion

        #region Activity Design Properties

        //In Arguments
        public InArgument<string> FileFilters { get; set; }
        public InArgument<string> ExcludeFileFilters { get; set; }
        public InArgument<string> IncludeFileFilters { get; set; }
        public InArgument<string> FolderFilters { get; set; }
        public InArgument<string> EnableDateFilters { get; set; }
        public InArgument<string> IncludeFilesCreatedBetweenDates { get; set; }
        public InArgument<string> IncludeFilesModifiedBetweenDates { get; set; }
        public InArgument<string> IncludeFilesLastAccessedBetweenDates { get; set; }
        public InArgument<DateTime> StartDate { get; set; }
        /// <summary>
        /// CacheMetadata checks the _DisplayArg strings for the dates, sizes, depth, backup name
        /// and output directory, while execution reads the matching InArguments.
        /// </summary>
        public string StartDate_DisplayArg { get; set; }
        public InArgument<object> StartDate_Item { get; set; }
        public string StartDate_ItemProp { get; set; }
        public InArgument<DateTime> EndDate { get; set; }
        public string EndDate_DisplayArg { get; set; }
        public InArgument<object> EndDate_Item { get; set; }
        public string EndDate_ItemProp { get; set; }
        public InArgument<string> IncludeFilesBetweenSizes { get; set; }
        public InArgument<string> MinFileSize { get; set; }
        public string MinFileSize_DisplayArg { get; set; }
        public InArgument<string> MaxFileSize { get; set; }
        public string MaxFileSize_DisplayArg { get; set; }
        public InArgument<string> RecursionDepth { get; set; }
        public string RecursionDepth_DisplayArg { get; set; }
        public InArgument<string> BackupName { get; set; }
        public string BackupName_DisplayArg { get; set; }
        public InArgument<object> BackupName_Item { get; set; }
        public string BackupName_ItemProp { get; set; }
        public InArgument<string> AppendComputerName { get; set; }
        public InArgument<object> AppendComputerName_Item { get; set; }
        public InArgument<string> AppendCurrentDate { get; set; }
        public InArgument<object> AppendCurrentDate_Item { get; set; }
        public InArgument<string> OutputDirectory { get; set; }
        public string OutputDirectory_DisplayArg { get; set; }
        public InArgument<object> OutputDirectory_Item { get; set; }
        public string OutputDirectory_ItemProp { get; set; }

        //Out Arguments
        public OutArgument<string> ResultString { get; set; }
        /// <summary>
        /// Receives the archive path only when at least one file was added; otherwise it receives
        /// an empty string, matching the deletion of empty archives.
        /// </summary>
        public OutArgument<string> OutputFile { get; set; }
        public OutArgument<double> NumberOfFiles { get; set; }

        #endregion

        #region ScriptActivity Implementation

        /// <summary>
        /// Adds one validation error per missing or unparsable setting. Folders, backup name and
        /// output directory are required. Recursion depth may be blank but otherwise must parse as
        /// an Int32, so "2" passes and "1.5" fails. An include filter needs a FileFilters
        /// expression.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            //Local variables
            Int32 iTemp = 0;

            //Call the base process and add this activity's validation code
            base.CacheMetadata(metadata);

            if (this.FolderFilters == null || string.IsNullOrEmpty(FolderFilters.Expression.ToString()))
            {
                metadata.AddValidationError(ResourceText.Activities_Backup_NoFoldersSelected);
            }

            if (string.IsNullOrEmpty(this.BackupName_DisplayArg))
            {
                metadata.AddValidationError(ResourceText.Activities_Backup_BackupNameRequired);
            }

            if (string.IsNullOrEmpty(this.OutputDirectory_DisplayArg))
            {
                metadata.AddValidationError(ResourceText.Activities_Backup_OutputDirectoryRequired);
            }

            if (!string.IsNullOrEmpty(this.RecursionDepth_DisplayArg) && !Int32.TryParse(this.RecursionDepth_DisplayArg, out iTemp))
            {
                metadata.AddValidationError(ResourceText.Activities_Backup_RecursionDepthInvalid);
            }

            // Each switch is read from its expression text, not from a run-time value, so only a
            // literal "True" turns on the size, date and include checks.
            if ((this.IncludeFilesBetweenSizes != null) && (this.IncludeFilesBetweenSizes.Expression.ToString() == "True"))
            {
                if (string.IsNullOrEmpty(this.MinFileSize_DisplayArg) || !Int32.TryParse(this.MinFileSize_DisplayArg, out iTemp))
                    metadata.AddValidationError(ResourceText.Activities_Backup_MinFileSizeInvalid);
                if (string.IsNullOrEmpty(this.MaxFileSize_DisplayArg) || !Int32.TryParse(this.MaxFileSize_DisplayArg, out iTemp))
                    metadata.AddValidationError(ResourceText.Activities_Backup_MaxFileSizeInvalid);
            }

            if ((this.EnableDateFilters != null) && (this.EnableDateFilters.Expression.ToString() == "True"))
            {
                DateTime dtJunk;

                if (string.IsNullOrEmpty(this.StartDate_DisplayArg) || !DateTime.TryParse(this.StartDate_DisplayArg, out dtJunk))
                    metadata.AddValidationError(ResourceText.Activities_Backup_StartDateInvalid);
                if (string.IsNullOrEmpty(this.EndDate_DisplayArg) || !DateTime.TryParse(this.EndDate_DisplayArg, out dtJunk))
                    metadata.AddValidationError(ResourceText.Activities_Backup_EndDateInvalid);
            }

            if ((this.IncludeFileFilters != null) && (this.IncludeFileFilters.Expression.ToString() == "True"))
            {
                if ((this.FileFilters == null) || (this.FileFilters.Expression == null))
                {
                    metadata.AddValidationError(ResourceText.Activities_Backup_FileExtensionsNotSpecified);
                }
            }

        }   // end of CacheMetadata

        /// <summary>
        /// Builds a 21-entry list in a fixed order: indexes 0–16 are inputs, then 17 Result, 18
        /// NumberOfFiles, 19 OutputFile and 20 ResultString. It then creates the archive in-process
        /// and writes the results into entries 17–20. A failure in that block sets Result to 1.0
        /// and ResultString to the exception message instead. In both cases the list then goes to
        /// ExecuteAppLoader.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            try
            {
                //Local variables
                List<ScriptArgument> arguments = new List<ScriptArgument>();

                try
                {
                    //Convert values
                    //...get all the parameters for processing
                    m_dicRunParameters.Clear();

                    // Position matters: GetArchiveSettings reads these entries by index, so
                    // adding, removing or reordering an Add shifts every later index and the
                    // result writes at 17–20. The AddLinkedOjbect calls add nothing to the list.
                    arguments.Add(new ScriptArgument("FileFilters", typeof(string), this.FileFilters.Get(context), this.FileFilters.Direction.ToString(), true));
                    arguments.Add(new ScriptArgument("FolderFilters", typeof(string), this.FolderFilters.Get(context), this.FolderFilters.Direction.ToString(), true));

                    arguments.Add(new ScriptArgument("ExcludeFileFilters", typeof(string), this.ExcludeFileFilters.Get(context), this.ExcludeFileFilters.Direction.ToString(), true));
                    arguments.Add(new ScriptArgument("IncludeFileFilters", typeof(string), this.IncludeFileFilters.Get(context), this.IncludeFileFilters.Direction.ToString(), true));

                    arguments.Add(new ScriptArgument("IncludeFilesCreatedBetweenDates", typeof(string), this.IncludeFilesCreatedBetweenDates.Get(context), this.IncludeFilesCreatedBetweenDates.Direction.ToString(), true));
                    arguments.Add(new ScriptArgument("IncludeFilesModifiedBetweenDates", typeof(string), this.IncludeFilesModifiedBetweenDates.Get(context), this.IncludeFilesModifiedBetweenDates.Direction.ToString(), true));
                    arguments.Add(new ScriptArgument("IncludeFilesLastAccessedBetweenDates", typeof(string), this.IncludeFilesLastAccessedBetweenDates.Get(context), this.IncludeFilesLastAccessedBetweenDates.Direction.ToString(), true));
                    arguments.Add(new ScriptArgument("StartDate", typeof(DateTime), this.StartDate.Get(context), this.StartDate.Direction.ToString(), true));
                    AddLinkedOjbect("StartDate", this.StartDate_Item.Get(context));
                    arguments.Add(new ScriptArgument("EndDate", typeof(DateTime), this.EndDate.Get(context), this.EndDate.Direction.ToString(), true));
                    AddLinkedOjbect("EndDate", this.EndDate_Item.Get(context));
                    arguments.Add(new ScriptArgument("IncludeFilesBetweenSizes", typeof(string), this.IncludeFilesBetweenSizes.Get(context), this.IncludeFilesBetweenSizes.Direction.ToString(), true));
                    arguments.Add(new ScriptArgument("MinFileSize", typeof(Int32), this.MinFileSize.Get(context), this.MinFileSize.Direction.ToString(), true));
                    arguments.Add(new ScriptArgument("MaxFileSize", typeof(Int32), this.MaxFileSize.Get(context), this.MaxFileSize.Direction.ToString(), true));

                    arguments.Add(new ScriptArgument("RecursionDepth", typeof(Int32), this.RecursionDepth.Get(context), this.RecursionDepth.Direction.ToString(), true));

                    arguments.Add(new ScriptArgument("BackupName", typeof(string), this.BackupName.Get(context), this.BackupName.Direction.ToString(), true));
                    AddLinkedOjbect("BackupName", this.BackupName_Item.Get(context));
                    // Environment variables in the output path are expanded here, so a value like
                    // %TEMP%\Backups reaches CreateArchive as a full path.
                    arguments.Add(new ScriptArgument("OutputDirectory", typeof(string), Environment.ExpandEnvironmentVariables(this.OutputDirectory.Get(context)), this.OutputDirectory.Direction.ToString(), true));
                    AddLinkedOjbect("OutputDirectory", this.OutputDirectory_Item.Get(context));

                    arguments.Add(new ScriptArgument("AppendComputerName", typeof(string), this.AppendComputerName.Get(context), this.AppendComputerName.Direction.ToString(), true));
                    AddLinkedOjbect("AppendComputerName", this.AppendComputerName_Item.Get(context));
                    arguments.Add(new ScriptArgument("AppendCurrentDate", typeof(string), this.AppendCurrentDate.Get(context), this.AppendCurrentDate.Direction.ToString(), true));
                    AddLinkedOjbect("AppendCurrentDate", this.AppendCurrentDate_Item.Get(context));

                    arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
                    arguments.Add(new ScriptArgument("NumberOfFiles", typeof(Int32), context, this.NumberOfFiles, false));
                    arguments.Add(new ScriptArgument("OutputFile", typeof(string), context, this.OutputFile, false));
                    arguments.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));

                    //...get settings for processing
                    ArchiveSettings archiveSettings = this.GetArchiveSettings(arguments);

                    //...create the archive
                    this.CreateArchive(archiveSettings);

                    //...load the results
                    arguments[17].SetResult(Convert.ToDouble(false));
                    arguments[18].SetResult(archiveSettings.Files);
                    // The path is reported only when files were written, because CreateArchive
                    // deletes an archive that ended up empty.
                    arguments[19].SetResult((archiveSettings.Files > 0) ? archiveSettings.ArchiveName : string.Empty);
                    // ResultString is assigned directly instead of through SetResult, e.g.
                    // "Success, Folders: 3, Files: 42"; Result above got 0.0 for success.
                    arguments[20].Result = string.Format("Success, Folders: {0}, Files: {1}", archiveSettings.Folders, archiveSettings.Files);
                }
                catch (System.Exception ex)
                {
                    log.Error("Error in inner execute.", ex);
                    // A count above 20 means all 21 entries exist, so the existing Result (17) and
                    // ResultString (20) entries are reused.
                    if (arguments.Count > 20)
                    {
                        arguments[17].SetResult(Convert.ToDouble(true));
                        arguments[20].Result = ex.Message;
                    }
                    else
                    {
                        // The failure came before the outputs were added: Result and ResultString
                        // are added for it.
                        ScriptArgument result = new ScriptArgument("Result", typeof(Int32), context, this.Result, false);
                        ScriptArgument resultString = new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false);
                        result.SetResult(Convert.ToDouble(true));
                        resultString.Result = ex.Message;
                        arguments.Add(result);
                        arguments.Add(resultString);
                    }
                }

                //Execute the script and wait for a response
                ExecuteAppLoader(arguments);
            }
            catch (System.Exception ex)
            {
                // Exceptions outside the inner block, including any from ExecuteAppLoader, are
                // logged here and not rethrown.
                log.Error("Error in main execute.", ex);
            }

        }   // end of Execute(context)

        #endregion

        #region Protected Methods

        /// <summary>
        /// Resolves the final archive path first, so the later existence checks and the
        /// self-exclusion in CanArchiveFile use it. A missing output directory throws, and Execute
        /// turns that into a failed Result. A listed folder that does not exist after variable
        /// expansion is reported in red and skipped, not treated as an error.
        /// </summary>
        private void CreateArchive(ArchiveSettings settings)
        {
            //Set defaults
            settings.ArchiveName = this.GetArchiveName(settings.ArchiveName, settings.OutputDirectory, settings.AppendComputerName, settings.AppendCurrentDate);

            //Check if the backup directory exists
            if (!Directory.Exists(settings.OutputDirectory))
            {
                throw new System.Exception(string.Format("The output directory {0} does not exist or is invalid", settings.OutputDirectory));
            }

            //Create the zip archive
            m_scriptEvents.OnDisplayMessage("BLACK", string.Format("Creating the archive {0}", settings.ArchiveName));
            using (FileStream archiveFileStream = File.Create(settings.ArchiveName))
            {
                using (ZipOutputStream zipStream = new ZipOutputStream(archiveFileStream))
                {
                    foreach (string folder in settings.FoldersToBackUp)
                    {
                        // Calculate index for path addition
                        string foldName = Environment.ExpandEnvironmentVariables(folder);
                        if (!Directory.Exists(foldName))
                        {
                            m_scriptEvents.OnDisplayMessage("RED", string.Format("The directory {0} does not exist", foldName));
                        }
                        else
                        {
                            // The folder is passed as both the current and the starting path, so
                            // GetDepth measures depth from it and gives this folder depth 0.
                            ArchiveFolder(zipStream, foldName, foldName, settings);
                        }
                    }
                }
            }

            //Delete the archive if no files get added
            if (settings.Files == 0)
            {
                // Deletion runs after both using blocks have closed the streams, so the file is no
                // longer held open.
                File.Delete(settings.ArchiveName);
            }
        }

        /// <summary>
        /// Walks depth-first: it adds the files of folderPath that pass CanArchiveFile, then
        /// recurses into each subfolder with the same startingFolder. It increments
        /// settings.Folders and settings.Files as it goes, and Execute reads them afterward.
        /// </summary>
        private void ArchiveFolder(ZipOutputStream zipStream, string folderPath, string startingFolder, ArchiveSettings settings)
        {
            //Check the recursion depth
            int intDepth = this.GetDepth(folderPath, startingFolder, settings);
            // A null RecursionDepth makes the lifted comparison false, so there is no limit. With
            // depth 1, the starting folder (0) and its children (1) are archived, and a grandchild
            // (2) returns here before it is counted or descended into. Depth 0 keeps only the
            // starting folder, and a negative depth archives nothing.
            if (intDepth > settings.RecursionDepth && settings.RecursionDepth.HasValue)
            {
                return;
            }

            //Add the folder to the counter
            settings.Folders++;

            //Add the files to the archive
            foreach (string filePath in GetFilePaths(folderPath))
            {
                //Check if we should add the file to the archive
                System.IO.FileInfo objFile = this.CanArchiveFile(settings, filePath);
                if (objFile != null)
                {
                    //Add the file to the counter
                    settings.Files++;

                    //Add the file to the archive
                    byte[] buffer = new byte[4096];

                    // FileShare.ReadWrite lets a file that another process holds open for writing
                    // still be read. An IOException while opening or copying is shown in red and
                    // the walk continues. Any other exception is rethrown and aborts the whole
                    // archive.
                    try
                    {
                        //Read the file as a stream
                        using (FileStream fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // Clean the file name for storing in the zip 
                            string entryName = ZipEntry.CleanName(filePath);

                            // CleanName drops the drive or share and leading slashes and turns
                            // backslashes into forward slashes, so C:\Data\a.txt is stored as
                            // Data/a.txt. Entries therefore keep their full folder path, not one
                            // relative to the starting folder.
                            ZipEntry newEntry = new ZipEntry(entryName);
                            newEntry.DateTime = objFile.LastWriteTime;
                            newEntry.Size = objFile.Length;

                            //Write the stream to teh zipp archive
                            zipStream.PutNextEntry(newEntry);
                            StreamUtils.Copy(fileStream, zipStream, buffer);
                            zipStream.CloseEntry();
                        }
                    }
                    catch (System.IO.IOException ex)
                    {
                        m_scriptEvents.OnDisplayMessage("RED", ex.Message);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }
                }
            }

            foreach (string subDir in GetSubDirectories(folderPath))
            {
                DirectoryInfo subFolder = new DirectoryInfo(subDir);
                ArchiveFolder(zipStream, subDir, startingFolder, settings);
            }
        }

        /// <summary>
        /// Counts the path segments below startingFolder by cutting that many characters off the
        /// front and splitting on the separator. For a start of C:\Data, the path C:\Data\A\B
        /// leaves \A\B and gives 2, and the starting folder itself leaves an empty string and gives
        /// 0. RemoveEmptyEntries stops a leading separator from adding a segment. folderPath is
        /// expected to begin with startingFolder.
        /// </summary>
        private int GetDepth(string folderPath, string startingFolder, ArchiveSettings settings)
        {
            folderPath = folderPath.Substring(startingFolder.Length); //Removes the portion of the path we are starting from

            string[] folders = folderPath.Split(new string[] { System.IO.Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.RemoveEmptyEntries); //Split the path into the different folders

            return folders.Count();
        }

        /// <summary>
        /// Any enumeration failure, such as a folder without access, is reported in red and gives
        /// an empty list, so the walk skips that branch instead of failing.
        /// </summary>
        private List<string> GetSubDirectories(string folderPath)
        {
            // Handle the root directory with permissions issue, No access > should be skipped

            try
            {
                return DirectoryManager.GetDirectories(folderPath, "*").ToList<string>();
            }
            catch (System.Exception ex)
            {
                m_scriptEvents.OnDisplayMessage("RED", string.Format("Failed to enumerate sub directories for {0}, {1}", folderPath, ex.Message));
                return new List<string>();
            }
        }

        /// <summary>
        /// On failure the folder adds no files, although ArchiveFolder has already counted it in
        /// Folders.
        /// </summary>
        private List<string> GetFilePaths(string folderPath)
        {
            // Handle the root directory with permissions issue, No access > should be skipped
            try
            {
                return DirectoryManager.GetFiles(folderPath, "*.*").ToList<string>();
            }
            catch (System.Exception ex)
            {
                m_scriptEvents.OnDisplayMessage("RED", string.Format("Failed to enumerate files for {0}, {1}", folderPath, ex.Message));
                return new List<string>();
            }
        }

        /// <summary>
        /// Splits comma-separated text into trimmed, non-empty values, and quoted fields may
        /// contain commas. For example, ".txt, .log,," gives ".txt" and ".log", and an empty string
        /// gives an empty list. Every line of the text is read.
        /// </summary>
        private List<string> GetList(string valuesCSV)
        {
            //Local variables
            List<string> listOfValues = new List<string>();
            string tempValue;

            //Read the values
            TextFieldParser parser = new TextFieldParser(new StringReader(valuesCSV));
            parser.HasFieldsEnclosedInQuotes = true;
            parser.SetDelimiters(",");

            while (!parser.EndOfData)
            {
                string[] fieldsInLine = parser.ReadFields();
                foreach (string field in fieldsInLine)
                {
                    tempValue = field.Trim();

                    if (tempValue != string.Empty)
                    {
                        listOfValues.Add(tempValue);
                    }
                }
            }

            return listOfValues;
        }

        /// <summary>
        /// Maps Execute's positional list onto ArchiveSettings. Flags go through Convert.ToBoolean,
        /// so "True" or "false" in any case works, null gives false, and other text throws
        /// FormatException into Execute's catch. Sizes default to 0 when null, and an unset
        /// RecursionDepth becomes null, which means no depth limit. Indexes 7 and 8 hold the dates,
        /// which are handled below.
        /// </summary>
        private ArchiveSettings GetArchiveSettings(List<ScriptArgument> arguments)
        {
            //Local variables
            ArchiveSettings settings;

            //Инициируем объект
            settings = new ArchiveSettings
            {
                FileExtensionFilters = this.GetList(arguments[0].Value == null ? string.Empty : arguments[0].Value.ToString()),
                FoldersToBackUp = this.GetList(arguments[1].Value == null ? string.Empty : arguments[1].Value.ToString()),
                ExcludeFileExtensionFilters = ((arguments[2].Value != null) && Convert.ToBoolean(arguments[2].Value)),
                IncludeFileExtensionFilters = ((arguments[3].Value != null) && Convert.ToBoolean(arguments[3].Value)),
                FilterByCreated = ((arguments[4].Value != null) && Convert.ToBoolean(arguments[4].Value)),
                FilterByLastModified = ((arguments[5].Value != null) && Convert.ToBoolean(arguments[5].Value)),
                FilterByLastAccessed = ((arguments[6].Value != null) && Convert.ToBoolean(arguments[6].Value)),
                IncludeBetweenSize = ((arguments[9].Value != null) && Convert.ToBoolean(arguments[9].Value)),
                MinSize = (arguments[10].Value == null ? 0 : Convert.ToInt32(arguments[10].Value)),
                MaxSize = (arguments[11].Value == null ? 0 : Convert.ToInt32(arguments[11].Value)),
                RecursionDepth = (arguments[12].Value == null ? (Int32?)null : Convert.ToInt32(arguments[12].Value)),
                ArchiveName = (arguments[13].Value == null ? string.Empty : arguments[13].Value.ToString()),
                OutputDirectory = (arguments[14].Value == null ? string.Empty : arguments[14].Value.ToString()),
                AppendComputerName = ((arguments[15].Value != null) && Convert.ToBoolean(arguments[15].Value)),
                AppendCurrentDate = ((arguments[16].Value != null) && Convert.ToBoolean(arguments[16].Value))
            };

            // The dates filter only when EnableDateFilters is on; unset dates are DateTime.MinValue.
            bool dateFilters = (this.EnableDateFilters != null) && (this.EnableDateFilters.Expression.ToString() == "True");
            // As in CacheMetadata, the switch comes from expression text. The Created, Modified
            // and LastAccessed flags are set regardless, but they take effect only when both dates
            // are assigned here.
            if (dateFilters && arguments[7].Value != null)
            {
                settings.StartDate = Convert.ToDateTime(arguments[7].Value);
            }

            if (dateFilters && arguments[8].Value != null)
            {
                // 23:59:59 is added so the whole end day counts: an end date at midnight becomes
                // the last second of that day, and CanArchiveFile's inclusive check accepts files
                // stamped up to then.
                settings.EndDate = Convert.ToDateTime(arguments[8].Value).Add(new System.TimeSpan(23, 59, 59));
            }

            return settings;
        }

        /// <summary>
        /// Builds the full .zip path in outputPath. It strips invalid path characters from the
        /// name, appends -MachineName and/or -yyyyMMdd in local time, then numbers the name until
        /// no file exists. For name Docs on a computer named PC1 with both options on, it tries
        /// Docs-PC1-yyyyMMdd.zip, then Docs-PC1-yyyyMMdd(2).zip, (3) and so on. With neither option
        /// it tries Docs.zip.
        /// </summary>
        private string GetArchiveName(string name, string outputPath, bool appendComputerName, bool appendCurrentDate)
        {
            //Local variables
            char[] invalidPathChars = Path.GetInvalidPathChars();
            int charIndex = 0;
            int fileIndex = 0;
            DateTime dteCurrentDate = DateTime.Now;
            string archiveName;
            string additionalData = string.Empty;

            //Remove any invalid path characters from the name
            do
            {
                // Removes one character per pass until IndexOfAny finds none, so a name with two
                // invalid characters takes three passes.
                charIndex = name.IndexOfAny(invalidPathChars);
                if (charIndex >= 0)
                {
                    name = name.Remove(charIndex, 1);
                }
            } while (charIndex >= 0);

            //Add the computer name and current date if required
            if (appendComputerName)
            {
                additionalData = Environment.MachineName;
            }

            if (appendCurrentDate)
            {
                // A dash between the computer name and the date is needed only when both are
                // present; the leading dash is added once below.
                if (additionalData != string.Empty)
                {
                    additionalData += "-";
                }

                string strMonth, strDay, strYear;

                strMonth = dteCurrentDate.Month.ToString().PadLeft(2, '0');
                strDay = dteCurrentDate.Day.ToString().PadLeft(2, '0');
                strYear = dteCurrentDate.Year.ToString().PadLeft(4, '0');

                additionalData += string.Format("{0}{1}{2}", strYear, strMonth, strDay);
            }

            if (additionalData != string.Empty)
            {
                additionalData = "-" + additionalData;
            }

            //Setting the name
            do
            {
                fileIndex++;
                if (fileIndex == 1)
                {
                    archiveName = Path.Combine(outputPath, string.Format("{0}{1}.zip", name, additionalData));
                }
                else
                {
                    archiveName = Path.Combine(outputPath, string.Format("{0}{1}({2}).zip", name, additionalData, fileIndex));
                }
            } while (File.Exists(archiveName));

            return archiveName;
        }

        /// <summary>
        /// Returns the FileInfo when the file passes every enabled filter, or null at the first one
        /// it fails. The checks run in this order: the archive itself, extension, size, then dates.
        /// Skipping ArchiveName, compared without case, stops the zip from adding itself when the
        /// output directory lies inside a backed-up folder.
        /// </summary>
        private System.IO.FileInfo CanArchiveFile(ArchiveSettings settings, string filePath)
        {
            //Local variables
            System.IO.FileInfo file = new System.IO.FileInfo(filePath);
            string fileExt;

            //Do not include the current archive
            if (string.Compare(filePath, settings.ArchiveName, true) == 0)
            {
                return null;
            }

            //Check the file extension filters
            fileExt = file.Extension.ToLower();
            // Filters are compared with the lowercase extension including its dot, so a filter
            // must be written like .txt. With both include and exclude on, a listed extension
            // fails the exclude test and an unlisted one fails the include test, so no file
            // passes.
            if (settings.IncludeFileExtensionFilters && !settings.FileExtensionFilters.Contains(fileExt))
            {
                return null;
            }
            if (settings.ExcludeFileExtensionFilters && settings.FileExtensionFilters.Contains(fileExt))
            {
                return null;
            }

            //Check the file size
            if (settings.IncludeBetweenSize && settings.MinSize.HasValue && settings.MaxSize.HasValue)
            {
                // Size is in whole kilobytes by integer division, and both bounds are inclusive.
                // With MinSize 1 and MaxSize 10, a 1023-byte file is 0 KB and rejected, 1500 bytes
                // is 1 KB and kept, and anything up to 11263 bytes is kept.
                long fileSize = file.Length / BytesInKiloByte;
                if (fileSize < settings.MinSize.Value || fileSize > settings.MaxSize.Value)
                {
                    return null;
                }
            }

            //Check the date filters
            if (settings.StartDate.HasValue && settings.EndDate.HasValue)
            {
                // Date checks need both dates. Each enabled timestamp, compared as ticks, must lie
                // within start and end inclusive, and every enabled one must pass.
                long startTicks = settings.StartDate.Value.Ticks;
                long endTicks = settings.EndDate.Value.Ticks;

                // Created on
                if (settings.FilterByCreated && (file.CreationTime.Ticks < startTicks || file.CreationTime.Ticks > endTicks))
                {
                    return null;
                }

                // LastAccessed
                if (settings.FilterByLastAccessed && (file.LastAccessTime.Ticks < startTicks || file.LastAccessTime.Ticks > endTicks))
                {
                    return null;
                }


                //Last Modified
                if (settings.FilterByLastModified && (file.LastWriteTime.Ticks < startTicks || file.LastWriteTime.Ticks > endTicks))
                {
                    return null;
                }
            }

            return file;
        }

        #endregion

        /// <summary>
        /// log4net logger named after the declaring type; only Execute's two catch blocks use it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    }   // end of Backup
}
