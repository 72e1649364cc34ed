using System;
using System.Configuration;
using System.IO;
using DataProvider.Core;

namespace GVCommon
{
    /// <summary>
    /// The agent's settings, read from the program's configuration file (appSettings
    /// AppDataDirectory, LogDirectory, ClientType); each has a default.
    /// </summary>
    public static class PrileFenConfiguration
    {
        /// <summary>Root folder of the agent's data: schedules, results cache, template sets.</summary>
        public static string AppDataDirectory
        {
            get
            {
                return ConfigurationManager.AppSettings["AppDataDirectory"]
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PrileFen");
            }
        }

        /// <summary>Folder of the policies' log files.</summary>
        public static string LogDirectory
        {
            get { return ConfigurationManager.AppSettings["LogDirectory"] ?? Path.Combine(AppDataDirectory, "Logs"); }
        }

        public static DataProviderClientType ClientType
        {
            get
            {
                DataProviderClientType clientType;
                return Enum.TryParse(ConfigurationManager.AppSettings["ClientType"], out clientType) ? clientType : DataProviderClientType.Agent;
            }
        }
    }
}
