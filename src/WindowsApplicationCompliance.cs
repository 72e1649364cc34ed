/*
 * Maps application compliance sets between the shared model and XML, and stores them by id. A set
 * built from a shared-model set copies its id, name, description and hash and converts every
 * entry. Each entry rebuilds its parameters as new PolicyParameter objects.
 * WindowsApplicationComplianceSetManager, reached only through Instance, loads a set by asking the
 * data provider first and falling back to an XML file named after the id. It also compares stored
 * hashes and writes sets back to that file as XML.
 */
using log4net;
using System;
using System.IO;
using System.Xml.Serialization;
using GVCommon;
using PolicyExecutionEngine.DataProvider;
using PolicyExecutionEngine.PolicyExecutor.Templates;

namespace PolicyExecutor
{


    [XmlRoot("WindowsApplicationComplianceSet")]
    public class WindowsApplicationComplianceSet : TemplateSet
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WindowsApplicationComplianceSet() { }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="complianceSet"></param>
        public WindowsApplicationComplianceSet(CloudSAAS.Shared.Model.WindowsApplicationComplianceSet complianceSet)
        {
            // complianceSet and its Entries must not be null, since a foreach over a null Entries
            // throws a NullReferenceException before Hash is set.
            WindowsApplicationComplianceSetId = complianceSet.Id;
            Name = complianceSet.Name;
            Description = complianceSet.Description;
            Entries = new System.Collections.Generic.List<WindowsApplicationComplianceEntry>();
            foreach (CloudSAAS.Shared.Model.WindowsApplicationComplianceEntry template in complianceSet.Entries)
            {
                // The cast runs the implicit operator of WindowsApplicationComplianceEntry, so
                // each entry is a new object built by its converting constructor.
                var entry = (WindowsApplicationComplianceEntry)template;
                Entries.Add(entry);
            }
            Hash = complianceSet.Hash;
        }

        /// <summary>
        /// Implicit operator for Windows Applications Data
        /// </summary>
        /// <param name="templateSet"></param>
        /// <returns></returns>
        public static implicit operator WindowsApplicationComplianceSet(CloudSAAS.Shared.Model.WindowsApplicationComplianceSet templateSet)
        {
            // A null argument reaches the constructor and throws when Id is read, so callers check
            // for null before converting, as WindowsApplicationComplianceSetFromId does.
            return new WindowsApplicationComplianceSet(templateSet);
        }

        [XmlElement("Id")]
        public Guid WindowsApplicationComplianceSetId { get; set; }


        [XmlElement("Name")]
        public string Name { get; set; }


        [XmlElement("Description")]
        public string Description { get; set; }


        /// <summary>
        /// XmlElement on a list writes each entry as its own repeated Templates element with no
        /// wrapping element, so two entries give two sibling Templates elements.
        /// </summary>
        [XmlElement("Templates")]
        public System.Collections.Generic.List<WindowsApplicationComplianceEntry> Entries { get; set; }


        /// <summary>
        /// Stored as an attribute of the root element, and this is the value
        /// CheckWindowsApplicationComplianceSetHash compares.
        /// </summary>
        [XmlAttribute("Hash")]
        public string Hash { get; set; }

    }



    /// <summary>
    /// Class for Windows Applications Data
    /// </summary>
    [XmlRoot("WindowsApplicationComplianceEntryWrapper")]
    public class WindowsApplicationComplianceEntry
    {

        /// <summary>
        /// Constructor
        /// </summary>
        public WindowsApplicationComplianceEntry() { }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="complianceEntry"></param>
        public WindowsApplicationComplianceEntry(CloudSAAS.Shared.Model.WindowsApplicationComplianceEntry complianceEntry)
        {
            // Field values are copied one for one, and the Parameters loop below throws a
            // NullReferenceException if the shared entry has no Parameters list.
            Application = complianceEntry.Application;
            ApplicationIsRegex = complianceEntry.ApplicationIsRegex;
            Version = complianceEntry.Version;
            VersionIsRegex = complianceEntry.VersionIsRegex;
            Publisher = complianceEntry.Publisher;
            PublisherIsRegex = complianceEntry.PublisherIsRegex;
            ApplicationTriggerState = complianceEntry.ApplicationTriggerState;
            PolicyIdToExecute = complianceEntry.PolicyIdToExecute;
            Uninstall = complianceEntry.Uninstall;
            // Each shared parameter becomes a new PolicyParameter with the same Name and Value, so
            // later edits to this list do not touch the shared entry's list.
            System.Collections.Generic.List<PolicyParameter> PolicyParametersList = new System.Collections.Generic.List<PolicyParameter>();
            foreach (CloudSAAS.Shared.Model.PolicyScheduleParameter policyParam in complianceEntry.Parameters)
            {
                PolicyParametersList.Add(new PolicyParameter() { Name = policyParam.Name, Value = policyParam.Value });
            }
            PolicyParameters = PolicyParametersList;
        }

        /// <summary>
        /// Implicit operator for Windows Applications Data
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public static implicit operator WindowsApplicationComplianceEntry(CloudSAAS.Shared.Model.WindowsApplicationComplianceEntry template)
        {
            return new WindowsApplicationComplianceEntry(template);
        }

        [XmlElement("Application")]
        public string Application { get; set; }


        [XmlElement("ApplicationIsRegex")]
        public bool ApplicationIsRegex { get; set; }


        [XmlElement("ApplicationTriggerState")]
        public CloudSAAS.Shared.Model.ApplicationComplianceTriggerState ApplicationTriggerState { get; set; }


        [XmlElement("Publisher")]
        public string Publisher { get; set; }


        [XmlElement("PublisherIsRegex")]
        public bool PublisherIsRegex { get; set; }


        [XmlElement("Uninstall")]
        public bool Uninstall { get; set; }

        [XmlElement("Version")]
        public string Version { get; set; }


        [XmlElement("VersionIsRegex")]
        public bool VersionIsRegex { get; set; }


        [XmlElement("PolicyIdToExecute")]
        public Guid? PolicyIdToExecute { get; set; }


        /// <summary>
        /// Like Templates, each parameter is written as a repeated PolicyParameters element holding
        /// Name and Value children.
        /// </summary>
        [XmlElement("PolicyParameters")]
        public System.Collections.Generic.List<PolicyParameter> PolicyParameters { get; set; }

    }



    /// <summary>
    /// Singleton that loads, checks and saves application compliance sets, and each load looks in
    /// the data provider before the local XML files.
    /// </summary>
    public sealed class WindowsApplicationComplianceSetManager
    {
        /// <summary>
        /// volatile lets the unlocked first check in Instance see a fully constructed object set by
        /// another thread.
        /// </summary>
        private static volatile WindowsApplicationComplianceSetManager instance;
        private static object syncRoot = new Object();

        private static readonly log4net.ILog logger
                = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private static string WindowsApplicationComplianceSetLocation
        {
            get
            {
                return Path.Combine(PrileFenConfiguration.AppDataDirectory, "WindowsApplicationComplianceSets");
            }
        }

        private WindowsApplicationComplianceSetManager() { }

        public static WindowsApplicationComplianceSetManager Instance
        {
            get
            {
                // The outer test avoids taking the lock once the instance exists, and the inner
                // test keeps two racing threads from both constructing it.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new WindowsApplicationComplianceSetManager();
                        // The storage directory is checked and created only on accesses that find
                        // no instance yet, that is around first use, not on every call.
                        if (!Directory.Exists(WindowsApplicationComplianceSetLocation))
                            Directory.CreateDirectory(WindowsApplicationComplianceSetLocation);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Id 3f2504e0-4f89-11d3-9a0c-0305e82c3301, for example, maps to
        /// 3f2504e0-4f89-11d3-9a0c-0305e82c3301.xml inside the WindowsApplicationComplianceSets
        /// folder, and the location is logged on every call.
        /// </summary>
        private static string PathForWindowsApplicationComplianceSet(Guid WindowsApplicationComplianceSetId)
        {
            logger.InfoFormat("WindowsApplicationComplianceSet location is: {0}", WindowsApplicationComplianceSetLocation);
            return Path.Combine(WindowsApplicationComplianceSetLocation, string.Format("{0}.xml", WindowsApplicationComplianceSetId));
        }

        /// <summary>
        /// Any exception from the lookup, including one thrown by the data provider, is logged and
        /// turned into null, so callers must treat null as either not found or unreadable.
        /// </summary>
        public WindowsApplicationComplianceSet LoadWindowsApplicationComplianceSet(Guid WindowsApplicationComplianceSetId)
        {
            try
            {
                return WindowsApplicationComplianceSetFromId(WindowsApplicationComplianceSetId);
            }
            catch (Exception e)
            {
                logger.Error(string.Format("Unable to read WindowsApplicationComplianceSet with id {0}.", WindowsApplicationComplianceSetId.ToString()), e);
                return null;
            }

        }
        private static WindowsApplicationComplianceSet WindowsApplicationComplianceSetFromId(Guid windowsApplicationComplianceSetId)
        {
            var dataProvider = DataProviderFactory.GetDataProvider();
            var providerSet = dataProvider.GetWindowsApplicationComplianceSet(windowsApplicationComplianceSetId);
            // A null provider result skips the conversion and falls through to the local file,
            // while a non-null one is converted and returned at once, so the file is not read.
            WindowsApplicationComplianceSet windowsApplicationComplianceSet = providerSet == null ? null : (WindowsApplicationComplianceSet)providerSet;
            if (windowsApplicationComplianceSet == null)
            {
                logger.InfoFormat("Failed to find WindowsApplicationComplianceSetFromId {0}", windowsApplicationComplianceSetId.ToString());
            }
            else
            {
                return windowsApplicationComplianceSet;
            }
            var path = PathForWindowsApplicationComplianceSet(windowsApplicationComplianceSetId);
            // A missing file for this id also yields null, the same result as an unreadable file.
            if (!File.Exists(path))
            {
                logger.InfoFormat("Failed to find WindowsApplicationComplianceSet {0}", windowsApplicationComplianceSetId.ToString());
                return null;
            }
            try
            {
                var xmlWindowsApplicationComplianceSet = File.ReadAllText(path);
                WindowsApplicationComplianceSet deserializedTemplateSet = null;
                // The text is turned back into UTF-16 bytes, the same Encoding.Unicode that
                // UpdateWindowsApplicationComplianceSet serializes with, before XmlSerializer
                // reads it.
                using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(xmlWindowsApplicationComplianceSet)))
                {
                    var x = new XmlSerializer(typeof(WindowsApplicationComplianceSet));
                    deserializedTemplateSet = (WindowsApplicationComplianceSet)x.Deserialize(memoryStream);
                }
                return deserializedTemplateSet;
            }
            catch (Exception e)
            {
                logger.Error(string.Format("Unable to read WindowsApplicationComplianceSet from file {0}.", path), e);
                return null;
            }
        }
        /// <summary>
        /// Checks the hash of local WindowsApplicationComplianceSet against the ManagementServer version.
        /// </summary>
        /// <param name="WindowsApplicationComplianceSetId">The windowsApplicationComplianceSetId.</param>
        /// <param name="expectedHash">The WindowsApplicationComplianceSet hash to compare to.</param>
        /// <returns>true if the hashes are equal, else false.</returns>
        public bool CheckWindowsApplicationComplianceSetHash(Guid WindowsApplicationComplianceSetId, string expectedHash, out string existingHash)
        {
            // existingHash stays empty when no set is found or the lookup throws before the stored
            // hash is read.
            existingHash = string.Empty;
            try
            {
                // This goes through the same provider-first lookup as a load, so the hash compared
                // may come from the data provider rather than the file.
                WindowsApplicationComplianceSet _set = WindowsApplicationComplianceSetFromId(WindowsApplicationComplianceSetId);
                if (_set == null)
                {
                    logger.InfoFormat("WindowsApplicationComplianceSet {0} was returned null", WindowsApplicationComplianceSetId.ToString());
                    return false;
                }
                else
                {
                    existingHash = _set.Hash;
                    // The comparison is ordinal and case-insensitive, so "AB12" matches "ab12". A
                    // null stored hash compares unequal, and a null expectedHash throws inside the
                    // try and ends as false with existingHash already holding the stored hash.
                    return expectedHash.Equals(existingHash, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception e)
            {
                logger.Error(string.Format("CheckWindowsApplicationComplianceSetHash exception."), e);
                return false;
            }
        }

        public void UpdateWindowsApplicationComplianceSet(WindowsApplicationComplianceSet WindowsApplicationComplianceSet, string WindowsApplicationComplianceSetHash)
        {
            try
            {
                // The file name comes from the set's own id, so saving a set overwrites any
                // earlier file for that id.
                var path = PathForWindowsApplicationComplianceSet(WindowsApplicationComplianceSet.WindowsApplicationComplianceSetId);
                logger.InfoFormat("Writing WindowsApplicationComplianceSet {0} to file {1}.", WindowsApplicationComplianceSet.WindowsApplicationComplianceSetId.ToString(), path);
                string xmlWindowsApplicationComplianceSet = null;
                MemoryStream memoryStream = new MemoryStream();
                using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(memoryStream, System.Text.Encoding.Unicode))
                {
                    var x = new XmlSerializer(typeof(WindowsApplicationComplianceSet));
                    x.Serialize(writer, WindowsApplicationComplianceSet);

                    // This reassignment yields the same MemoryStream that was passed to the
                    // writer.
                    memoryStream = writer.BaseStream as MemoryStream;
                }
                if (memoryStream != null)
                {
                    // ToArray still returns the bytes after disposing the writer closed the
                    // stream, and they are decoded with the same Encoding.Unicode used to write
                    // them.
                    xmlWindowsApplicationComplianceSet = System.Text.Encoding.Unicode.GetString(memoryStream.ToArray());
                }
                File.WriteAllText(path, xmlWindowsApplicationComplianceSet);
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the caller gets no exception or return value
                // telling it the save failed.
                logger.Error(string.Format("Unable to save WindowsApplicationComplianceSet to file."), ex);
            }

        }

    }

}
