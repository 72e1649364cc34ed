/*
 * Provides static helpers for log folder locations and whole-file text I/O. LogPath yields a
 * caller-set override or else a per-day folder under the temp directory, while ObjectLogPath and
 * GetUserAppDataPath build fixed temp-based paths. WriteFile creates the target folder on demand
 * before writing, and ReadFile returns a file's whole text.
 */
using System;
using System.IO;
using System.Reflection;
using GVCommon;

namespace PolicyExecutor
{

	public class FileUtils
	{

        /// <summary>
        /// Static, so one override is shared by every caller in the process.
        /// </summary>
        private static string strLogPath;

        /// <summary>
        /// LogPath
        /// </summary>
        public static string LogPath
        {
            get
            {
                // A null or empty override counts as unset, so assigning string.Empty restores the
                // computed default.
                if (string.IsNullOrEmpty(strLogPath))
                {
                    // Recomputed on every read, so the date folder follows the clock; the month is
                    // unpadded and the day zero-padded, so month 3, day 5 ends in -3-05.
                    return Path.Combine(Path.GetTempPath(), PrileFenConfiguration.ClientType.ToString(), "AutomationManager", "logs", DateTime.Now.ToString("yyyy-M-dd"));
                }
                else
                {
                    return strLogPath;
                }
            }
            set
            {
                strLogPath = value;
            }
        }

        public static string ObjectLogPath
        {
            get
            {
                return Path.GetTempPath() + "BranoVikTechnologies\\AutomationManager\\logs\\" + DateTime.Now.ToString("yyyy-M-dd");
            }
        }


        /// <summary>
        /// WriteCmdArgs
        /// </summary>
        public static void WriteCmdArgs(string strConfigData, string strLogDir, string strHelp)
        {
        }

        /// <summary>
        /// GetUserAppDataPath
        /// </summary>
        public static string GetUserAppDataPath()
        {
            string da = string.Empty;
            Assembly aInfo = Assembly.GetEntryAssembly();
            Type t = typeof(AssemblyCompanyAttribute);
            object[] o = aInfo.GetCustomAttributes(t,false);
            // Takes the first AssemblyCompanyAttribute of the entry assembly, so the entry
            // assembly must declare one.
            AssemblyCompanyAttribute companyAtt = (AssemblyCompanyAttribute)o[0];

            da = Path.GetTempPath();
            // GetTempPath ends with a separator, so plain concatenation works; a company of "X
            // Inc." gives the folder X.
            da += companyAtt.Company.Replace(" Inc.","");
            da += "\\AutomationManager";

            return da;
        }

        /// <summary>
        /// Writes FileContent to the file
        /// FileName in the directory Path
        /// and returns the full file path
        /// </summary>
        public static string WriteFile(string Path, string FileName, string FileContent)
        {
            try
            {
				if(!Directory.Exists(Path))
				{
					Directory.CreateDirectory(Path);
				}
				// Path here is the parameter, which hides the System.IO.Path class, hence the full
				// name; an existing file is overwritten.
				File.WriteAllText(System.IO.Path.Combine(Path, FileName), FileContent);
            }
            catch (IOException ex)
            {
                throw ex;
            }
			return System.IO.Path.Combine(Path, FileName);
        }

        /// <summary>
        /// Reads the file contents.
        /// </summary>
        public static string ReadFile(string FilePath)
        {
			string FileContent = string.Empty;
            try
            {
                FileContent = File.ReadAllText(FilePath);
            }
            catch (IOException ex)
            {
                throw ex;
            }

            return FileContent;

        }

        
    }
    
}
