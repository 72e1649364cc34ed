/*
 * Finds and stores Windows service compliance sets. The singleton manager asks the data provider
 * first and falls back to "<id>.xml" under the application data directory only when the provider
 * returns nothing, the reverse of the audit and performance managers.
 * UpdateWindowsServiceComplianceSet writes a set to that file. The hash check compares against
 * whichever copy the lookup returns.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using GVCommon;
using log4net;
using PolicyExecutionEngine.DataProvider;

namespace PolicyExecutor
{
    public sealed class WindowsServiceComplianceSetManager
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// volatile, so the lock-free null check in Instance sees a completely constructed manager.
        /// </summary>
        private static volatile WindowsServiceComplianceSetManager instance;
        private static object syncRoot = new Object();
        private static string WindowsServiceComplianceSetLocation
        {
            get { return System.IO.Path.Combine(PrileFenConfiguration.AppDataDirectory, "WindowsServiceComplianceSets"); }
        }

        private WindowsServiceComplianceSetManager()
        {
        }

        /// <summary>
        /// Uses a double-checked lock. The storage folder is created only by the access that
        /// constructs the instance.
        /// </summary>
        public static WindowsServiceComplianceSetManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new WindowsServiceComplianceSetManager();

                        if (!System.IO.Directory.Exists(WindowsServiceComplianceSetLocation))
                            System.IO.Directory.CreateDirectory(WindowsServiceComplianceSetLocation);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Returns "&lt;guid&gt;.xml" in the default hyphenated format inside the sets folder and
        /// logs that folder at Info on each call.
        /// </summary>
        private static string PathForWindowsServiceComplianceSet(Guid WindowsServiceComplianceSetId)
        {
            logger.InfoFormat("WindowsServiceComplianceSet location is: {0}", WindowsServiceComplianceSetLocation);
            return System.IO.Path.Combine(WindowsServiceComplianceSetLocation, string.Format("{0}.xml", WindowsServiceComplianceSetId));
        }

        /// <summary>
        /// Exceptions from the provider call, which the lookup does not catch, are logged here and
        /// turned into null.
        /// </summary>
        public WindowsServiceComplianceSet LoadWindowsServiceComplianceSet(Guid WindowsServiceComplianceSetId)
        {
            try
            {
                return WindowsServiceComplianceSetFromId(WindowsServiceComplianceSetId);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Unable to read WindowsServiceComplianceSet with id {0}.", WindowsServiceComplianceSetId.ToString()), ex);
                return null;
            }
        }

        /// <summary>
        /// Returns the provider's result when it is non-null. The file is read only when the
        /// provider has nothing, and a missing file also gives null. A provider exception
        /// propagates to Load and the hash check, so it never reaches the file fallback.
        /// </summary>
        private static WindowsServiceComplianceSet WindowsServiceComplianceSetFromId(Guid windowsServiceComplianceSetId)
        {
            var dataProvider = DataProviderFactory.GetDataProvider();
            var providerComplianceSet = dataProvider.GetWindowsServiceComplianceSet(windowsServiceComplianceSetId);
            // A null provider result skips the conversion.
            var windowsServiceComplianceSet = providerComplianceSet == null ? null : (WindowsServiceComplianceSet)providerComplianceSet;
            if (windowsServiceComplianceSet == null)
            {
                logger.InfoFormat("Failed to find WindowsPerformanceTemplateSet {0}", windowsServiceComplianceSetId.ToString());
            }
            else
            {
                return windowsServiceComplianceSet;
            }

            
            // Otherwise, load from file
            string filePath = PathForWindowsServiceComplianceSet(windowsServiceComplianceSetId);
            if (!File.Exists(filePath))
            {
                logger.InfoFormat("Failed to find WindowsServiceComplianceSet {0}", windowsServiceComplianceSetId.ToString());
                return null;
            }

            // Load the file from disk
            try
            {
                // The file text is re-encoded as UTF-16 bytes, matching the encoding used when
                // Update serialized it. Read or parse errors are logged and give null.
                string xmlString = File.ReadAllText(filePath);

                //Convert string to stream
                WindowsServiceComplianceSet tempWindowsServiceComplianceSet = null;
                using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(xmlString)))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(WindowsServiceComplianceSet));
                    tempWindowsServiceComplianceSet = (WindowsServiceComplianceSet)xmlSerializer.Deserialize(memoryStream);
                }

                return tempWindowsServiceComplianceSet;
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Unable to read WindowsServiceComplianceSet from file {0}.", filePath), ex);
                return null;
            }
        }

        /// <summary>
        /// existingHash stays empty on every path that does not find a set. Matching is ordinal and
        /// case-insensitive, so "AB12" equals "ab12". A null expectedHash or a provider exception
        /// gives false.
        /// </summary>
        public bool CheckWindowsServiceComplianceSetHash(Guid WindowsServiceComplianceSetId, string expectedHash, out string existingHash)
        {
            existingHash = string.Empty;
            try
            {
                WindowsServiceComplianceSet tempWindowsServiceComplianceSet = WindowsServiceComplianceSetFromId(WindowsServiceComplianceSetId);

                if (tempWindowsServiceComplianceSet == null)
                {
                    logger.InfoFormat("WindowsServiceComplianceSet {0} was returned null", WindowsServiceComplianceSetId.ToString());
                    return false;
                }

                existingHash = tempWindowsServiceComplianceSet.Hash;
                return expectedHash.Equals(existingHash, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                logger.Error("CheckWindowsServiceComplianceSetHash exception.", ex);
                return false;
            }
        }

        /// <summary>
        /// Overwrites the set's file with its UTF-16 serialization decoded to a string. Because
        /// lookups prefer the provider, this file is read only when the provider returns null.
        /// Errors are logged, not rethrown.
        /// </summary>
        public void UpdateWindowsServiceComplianceSet(WindowsServiceComplianceSet WindowsServiceComplianceSet, string WindowsServiceComplianceSetHash)
        {
            try
            {
                string filePath = PathForWindowsServiceComplianceSet(WindowsServiceComplianceSet.WindowsServiceComplianceSetId);
                logger.InfoFormat("Writing WindowsServiceComplianceSet {0} to file {1}.", WindowsServiceComplianceSet.WindowsServiceComplianceSetId.ToString(), filePath);

                //Convert stream to string
                string xmlString = null;

                MemoryStream memStream = new MemoryStream();
                
                using (XmlTextWriter textWriter = new XmlTextWriter(memStream, System.Text.Encoding.Unicode))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(WindowsServiceComplianceSet));
                    xmlSerializer.Serialize(textWriter, WindowsServiceComplianceSet);
                    // The writer's BaseStream is the stream created above, and ToArray remains
                    // usable after the writer closes it.
                    memStream = textWriter.BaseStream as MemoryStream;
                }
                if (memStream != null)
                {
                    xmlString = System.Text.Encoding.Unicode.GetString(memStream.ToArray());
                }

                File.WriteAllText(filePath, xmlString);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to save WindowsServiceComplianceSet to file.", ex);
            }
        }
    }
}
