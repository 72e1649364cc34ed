/*
 * Keeps a per-device cache and builds the differences report for a policy run. GetFolderPath
 * resolves a hidden folder named from the registry device id and CacheDirVersion, and deletes
 * folders of lower versions; the version file, the device information file and each handler's gzip
 * result file live there. ProcessResults creates each handler type in CacheHandlers, wraps their
 * differences in one policy element and returns the handlers that hold results, which
 * SaveLatestResults writes. A result file's extension holds the ticks of the run that wrote it,
 * and lockObject guards folder creation, the version file and result-file writes, reads and
 * renames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using log4net;
using CloudSAAS.Shared.Model;
using System.Xml.Serialization;

namespace PolicyExecutionEngine.ResultsCache
{
    public static class Cache
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Public, so code outside Cache can take the same lock; it orders threads of this process
        /// only.
        /// </summary>
        public static readonly object lockObject = new object();

        /// <summary>
        /// ProcessResults runs these in this order, so their fragments appear in this order. Each
        /// is built by Activator.CreateInstance and cast, so it needs a public parameterless
        /// constructor and must derive from BaseCacheHandler.
        /// </summary>
        static readonly Type[] CacheHandlers = new[] 
        { 
            typeof(CollectActiveDirectoryUsers.Domain), 
            typeof(CollectActiveDirectoryUsers.DomainUser), 
            typeof(CollectActiveDirectoryUsers.DomainGroup),
            typeof(CollectActiveDirectoryUsers.DomainGroupGroups), 
            typeof(CollectActiveDirectoryUsers.DomainGroupUsers), 
            typeof(CollectExchangeMailBoxes.MailBox), 
            typeof(CollectExchangeMailBoxes.Organization), 
            typeof(CollectExchangeMailBoxes.ServerDetails), 
            typeof(CollectOffice365ActiveDirectory.Domain), 
            typeof(CollectOffice365ActiveDirectory.DomainUser), 
            typeof(CollectOffice365ActiveDirectory.DomainGroup), 
            typeof(CollectOffice365ActiveDirectory.DomainGroupGroups), 
            typeof(CollectOffice365ActiveDirectory.DomainGroupUsers), 
            typeof(CollectOffice365ExchangeMailboxes.MailBox),
            typeof(CollectOffice365ExchangeMailboxes.Organization),
            typeof(Audit), 
            typeof(Attributes), 
            typeof(CollectDriveDetails), 
            typeof(CollectNetworkDetails), 
            typeof(DomainControllerList), 
            typeof(GetLocalGroups), 
            typeof(GetLocalUsers), 
            typeof(GetLocalUsersInGroup), 
            typeof(GetMappedDrives), 
            typeof(GetServices), 
            typeof(GetWindowsAvailableUpdates), 
            typeof(GetWindowsFeatures),
            typeof(PrileFenEvent), 
            typeof(ListSqlDatabases), 
            typeof(NetworkShares), 
            typeof(Performance), 
            typeof(SoftwareInventory), 
            typeof(StartupApplications), 
            typeof(TrustList), 
            typeof(UninstallSoftware), 
            typeof(CollectCustomViews),
        };

        //const, changes occur here when need to reset cache
        public const Int32 CacheDirVersion = 9;
        /// <summary>
        /// Filled with the folder from GetFolderPath, e.g. &lt;folder&gt;\cv; the version file has
        /// no extension.
        /// </summary>
        public const string VersionFile = "{0}\\cv";
        /// <summary>
        /// Inside Cache this name means the path format in expressions, while
        /// typeof(DeviceInformation) and return types mean the model type.
        /// </summary>
        public const string DeviceInformation = "{0}\\DeviceInfo.dat";
        public const string FileExtFormat = "{0}\\{1}.dat";

        /// <summary>
        /// Returns path of cache folder; creates the cache folder if the folder doesn't exist
        /// </summary>
        public static string GetFolderPath()
        {
            logger.Debug("GetFolderPath");
            try
            {
                RegistryKey machineReg = null;

                machineReg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\PrileFen", true);
                // Throws if the PrileFen key or its deviceId value is missing or is not a GUID.
                // The exception is logged and rethrown.
                Guid deviceId = Guid.Parse((String)machineReg.GetValue("deviceId"));
                // E.g. <AppDataDirectory>\<device id as 32 hex digits>.9.
                string dirPath = String.Format("{0}\\{1}.{2}", GVCommon.PrileFenConfiguration.AppDataDirectory, deviceId.ToString().Replace("-", string.Empty), CacheDirVersion);
                // Deletes the folders for versions 0 to CacheDirVersion - 1, with their contents,
                // on every call, so raising the constant discards older caches.
                for (int x = 0; x < CacheDirVersion; x++)
                {
                    string leftoverPath = String.Format("{0}\\{1}.{2}", GVCommon.PrileFenConfiguration.AppDataDirectory, deviceId.ToString().Replace("-", string.Empty), x);
                    if (Directory.Exists(leftoverPath))
                        Directory.Delete(leftoverPath, true);
                }
                // If another thread creates the folder between this check and the lock,
                // CreateDirectory just returns it.
                if (!Directory.Exists(dirPath))
                {
                    lock (lockObject)
                    {

                        DirectoryInfo info = Directory.CreateDirectory(dirPath);
                        info.Attributes = FileAttributes.Hidden;
                    }
                }
                return dirPath;
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("GetFolderPath: {0}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Retrieves the current version of the cache from the cv file; if the file doesn't exists create a new guid and save to file
        /// </summary>
        public static Guid GetVersion()
        {
            logger.Debug("GetVersion");
            try
            {
                string dirPath = GetFolderPath();
                //create cached version
                string cacheVersion = String.Format(VersionFile, dirPath);
                // The check and the write share the lock so that two threads cannot both write a
                // new GUID.
                lock (lockObject)
                {
                    if (!File.Exists(cacheVersion))
                    {
                        //reset the version
                        File.WriteAllText(cacheVersion, Guid.NewGuid().ToString());
                    }
                }
                string text = File.ReadAllText(cacheVersion);
                Guid result;
                // The file is written only when it is missing, so the GUID changes only with a new
                // folder. Text that is not a GUID makes every call throw.
                if (Guid.TryParse(text, out result))
                {
                    return result;
                }
                throw new Exception("Unable to determine cache version");
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("GetVersion: {0}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// handlersWithResults must be an existing list; result is assigned only after the whole
        /// element is written.
        /// </summary>
        public static void ProcessResults(XElement latestResults, ref List<BaseCacheHandler> handlersWithResults, ref string result, global::PolicyExecutor.Policy policy)
        {
            logger.Info("ProcessResults");
            try
            {

                StringBuilder sb = new StringBuilder();

                // The writer adds no declaration, indentation or line breaks, giving e.g. <policy
                // name="P" version="guid">fragments</policy>.
                var xmlWriterSettings = new XmlWriterSettings()
                {
                    OmitXmlDeclaration = true,
                    Indent = false,
                    NewLineHandling = NewLineHandling.Replace,
                    NewLineChars = string.Empty
                };

                // Never closed here; the Flush below pushes the buffered output into sb before sb
                // is read.
                XmlWriter writer = XmlWriter.Create(sb, xmlWriterSettings);

                writer.WriteStartElement("policy");
                // Attribute returns null when name is absent, and .Value then throws.
                writer.WriteAttributeString("name", latestResults.Attribute("name").Value);
                writer.WriteAttributeString("version", GetVersion().ToString());

                foreach (var cacheHandlerType in CacheHandlers)
                {
                    // A new instance on each call, so handler state is not shared between runs.
                    var cacheHandler =
                        (BaseCacheHandler)Activator.CreateInstance(cacheHandlerType);
  
                    var differences = cacheHandler.GetDifferences(latestResults, policy);
                    if (!string.IsNullOrEmpty(differences))
                    {
                        // WriteRaw does not escape, so differences must already be well-formed
                        // XML.
                        writer.WriteRaw(differences);
                    }

                    // SaveLatestResults enumerates ResultsToWrite, so only handlers with a
                    // non-null list are handed back.
                    if (cacheHandler.ResultsToWrite != null)
                        handlersWithResults.Add(cacheHandler);
                }
                writer.WriteEndElement();
                writer.Flush();
                result = sb.ToString();
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("ProcessResults: {0}", ex.Message);
                throw;
            }
        }

        public static void CacheDeviceInformation(DeviceInformation deviceInfo)
        {
            logger.Debug("CacheDeviceInformation");
            try
            {
                string dirPath = GetFolderPath();
                string cacheValue = String.Format(DeviceInformation, dirPath);
                // Serialized to memory, loaded into an XmlDocument and saved over any earlier
                // DeviceInfo.dat, without taking lockObject.
                XmlDocument doc = new XmlDocument();

                XmlSerializer serializer = new XmlSerializer(typeof(DeviceInformation));
                using (MemoryStream memStm = new MemoryStream())
                {

                    serializer.Serialize(memStm, deviceInfo);

                    memStm.Position = 0;
                    doc.Load(memStm);
                    doc.Save(cacheValue);
                    memStm.Close();
                }



            }
            catch (System.Exception ex)
            {
                logger.ErrorFormat("CacheDeviceInformation: {0}", ex.Message);
                throw;
            }
        }

        public static DeviceInformation RetrieveDeviceInformationFromCache()
        {
            logger.Debug("RetrieveDeviceInformationFromCache");
            DeviceInformation info = null;
            try
            {
                string dirPath = GetFolderPath();
                string cacheValue = String.Format(DeviceInformation, dirPath);
                if (!File.Exists(cacheValue))
                {
                    return null;
                }
                XmlDocument doc = new XmlDocument();
                // With no resolver here and DTDs prohibited below, loading fetches nothing
                // external.
                doc.XmlResolver = null;
                doc.Load(cacheValue);

                string xmlString = doc.OuterXml;
                using (StringReader rdr = new StringReader(xmlString))
                {
                    Type type = typeof(DeviceInformation);

                    XmlSerializer serializer = new XmlSerializer(type);
                    using (XmlReader reader = new XmlTextReader(rdr) { DtdProcessing = DtdProcessing.Prohibit })
                    {
                        info = (DeviceInformation)serializer.Deserialize(reader);
                        reader.Close();
                    }
                    rdr.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged, not rethrown; info stays null unless deserialization
                // finished, so a failure looks like a missing file.
                logger.ErrorFormat("RetrieveDeviceInformationFromCache: {0}", ex.Message);
            }
            return info;

        }

        public static void SaveLatestResults(BaseCacheHandler cacheHandler, DateTime scheduleRunDate)
        {
            logger.Debug("SaveLatestResults");
            try
            {
                // Held across lookup, write and rename, so ReadFile in this process cannot see a
                // half-written file.
                lock (lockObject)
                {
                    string path = cacheHandler.GetPath();
                    string currentPath = string.Empty;
                    Int64 lastModified = 0;
                    GetCurrentPath(path, scheduleRunDate, ref currentPath, ref lastModified);
                    // Writes only if this run is not older than the stored file: a file ending
                    // .500 is kept for a run of 400 ticks and is rewritten for a run of 500 or
                    // 600.
                    if (scheduleRunDate.Ticks >= lastModified)
                    {
                        // Create truncates the file; the usings close the writer, the gzip stream
                        // and the file before the rename.
                        using (FileStream outStream = File.Open(currentPath, FileMode.Create, FileAccess.Write))
                        using (Stream zipStream = new System.IO.Compression.GZipStream(outStream, System.IO.Compression.CompressionMode.Compress))
                        using (XmlWriter writer = XmlWriter.Create(zipStream, new XmlWriterSettings { Indent = false, OmitXmlDeclaration = true }))
                        {
                            // Elements are written raw with no root, and ReadFile reads them back
                            // as a fragment; ResultsToWrite must not be null.
                            foreach (var item in cacheHandler.ResultsToWrite)
                            {
                                writer.WriteRaw(item.ToString());
                            }
                        }
                        //update the last modified timestamp
                        UpdateCacheFileLastModified(currentPath, scheduleRunDate);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("SaveLatestResults: {0}", ex.Message);
                throw;
            }
        }

        public static IEnumerable<XElement> ReadFile(BaseCacheHandler cacheHandler)
        {
            logger.Debug("ReadFile");
            try
            {
                lock (lockObject)
                {
                    string path = cacheHandler.GetPath();
                    string currentPath = string.Empty;
                    long lastModified = 0;
                    // With no matching file, the built name does not exist and OpenRead throws;
                    // CacheFileExists applies the same prefix test.
                    GetCurrentPath(path, null, ref currentPath, ref lastModified);
                    List<XElement> tasks = new List<XElement>();

                    using (FileStream inStream = File.OpenRead(currentPath))
                    using (Stream zipStream = new System.IO.Compression.GZipStream(inStream, System.IO.Compression.CompressionMode.Decompress))
                    using (XmlReader reader = XmlReader.Create(zipStream, new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                    {
                        // Read reaches the first element; each ReadOuterXml returns one element
                        // and moves past it, until EOF.
                        reader.Read();
                        do
                        {
                            tasks.Add(XElement.Parse(reader.ReadOuterXml()));
                        }
                        while (!(reader.EOF));
                    }
                    return tasks;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("ReadFile: {0}", ex.Message);
                throw;
            }
        }

        /// <summary>
        /// path must be a full-path prefix, since GetFiles returns names that include the folder;
        /// matching ignores case and takes no lock.
        /// </summary>
        public static bool CacheFileExists(string path)
        {
            var fileNames = Directory.GetFiles(GetFolderPath());
            foreach (var name in fileNames)
            {
                if (name.StartsWith(path, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Records the run time in the file name: X.500 becomes X.600 for a run of 600 ticks.
        /// Taking lockObject again inside SaveLatestResults works because C# locks are re-entrant.
        /// </summary>
        private static void UpdateCacheFileLastModified(string fullPath, DateTime scheduleStartDate)
        {
           
            lock (lockObject)
            {
                File.Move(fullPath, Path.ChangeExtension(fullPath, scheduleStartDate.Ticks.ToString()));
            }
        }

        /// <summary>
        /// Takes the first file whose name starts with path, ignoring case, and reads its extension
        /// as ticks. With no match it builds path.&lt;ticks&gt; from the run date, or from
        /// DateTime.Now, without creating a file.
        /// </summary>
        private static void GetCurrentPath(string path, DateTime? scheduleRunDate, ref string currentPath, ref Int64 lastModified)
        {
            var fileNames = Directory.GetFiles(GetFolderPath());
            foreach (var name in fileNames)
            {
                if (name.StartsWith(path, StringComparison.CurrentCultureIgnoreCase))
                {
                    currentPath = name;
                    break;
                }
            }
            if (File.Exists(currentPath))
            {
                FileInfo info = new FileInfo(currentPath);
                // E.g. .500 gives 500; an extension that is not a number throws.
                lastModified = Convert.ToInt64(info.Extension.Replace(".", string.Empty));
            }
            else
            {
                lastModified = scheduleRunDate != null ? scheduleRunDate.Value.Ticks : DateTime.Now.Ticks;
                currentPath = String.Format("{0}.{1}", path, lastModified.ToString());
            }
        }
    }
}
