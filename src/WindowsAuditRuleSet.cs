/*
 * Keeps Windows audit rule sets as XML files under the application data directory and converts
 * them from the shared model types. WindowsAuditRule and WindowsAuditRuleSet mirror the model with
 * XmlSerializer attributes, and their implicit operators let a model set be assigned straight to
 * the local type. WindowsAuditRuleSetManager is a lazily created singleton. Its lookup by id reads
 * "<id>.xml" when that file exists and otherwise asks the data provider, and
 * UpdateWindowsAuditRuleSet writes a set back to the same file. The hash check reuses that lookup,
 * so it compares against the local file whenever one is present.
 */
using System.Xml.Serialization;
using PolicyExecutionEngine.PolicyExecutor.Templates;
using PolicyExecutionEngine.DataProvider;
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using GVCommon;
using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{
    [XmlRoot("WindowsAuditRuleWrapper")]
    public class WindowsAuditRule
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor because another constructor is
        /// declared.
        /// </summary>
        public WindowsAuditRule() { }

        /// <summary>
        /// Copies every field from the model rule; a null rule throws NullReferenceException on the
        /// first access. Level goes through its setter, so bits outside WindowsAuditRuleLevel.All
        /// are dropped here as well.
        /// </summary>
        public WindowsAuditRule(CloudSAAS.Shared.Model.WindowsAuditRule rule)
        {
            this.LogFile = rule.LogFile;
            this.Source = rule.Source;
            this.ExcludeEvents = rule.ExcludeEvents;
            this.IncludeEvents = rule.IncludeEvents;
            this.Level = rule.Level;
            this.Description = rule.Description;
        }

        public static implicit operator WindowsAuditRule(CloudSAAS.Shared.Model.WindowsAuditRule rule)
        {
            return new WindowsAuditRule(rule);
        }

        [XmlElement("LogFile")]
        public string LogFile { get; set; }

        [XmlElement("Source")]
        public string Source { get; set; }

        [XmlElement("ExcludeEvents")]
        public string ExcludeEvents { get; set; }

        [XmlElement("IncludeEvents")]
        public string IncludeEvents { get; set; }

        [XmlElement("Level")]
        private WindowsAuditRuleLevel _level;
        public WindowsAuditRuleLevel Level
        {
            get { return _level; }
            // The setter also runs when XmlSerializer fills the Level element, so masking applies
            // to loaded files too. For example, a value of All plus any bit All lacks is stored as
            // just All.
            set
            {
                // Make sure normal rules don't have extra properties set...
                WindowsAuditRuleLevel newValue = value & WindowsAuditRuleLevel.All;
                _level = newValue;
            }
        }

        [XmlElement("Description")]
        public string Description { get; set; }
    }

    [XmlRoot("WindowsAuditRuleSet")]
    public class WindowsAuditRuleSet : TemplateSet
    {
        public WindowsAuditRuleSet() { }

        /// <summary>
        /// Copies id, name, description and hash, and converts each model rule through the implicit
        /// operator in source order. A null set or a null Rules collection throws.
        /// </summary>
        public WindowsAuditRuleSet(CloudSAAS.Shared.Model.WindowsAuditRuleSet ruleSet)
        {
            this.WindowsAuditRuleSetId = ruleSet.Id;
            this.Name = ruleSet.Name;
            this.Description = ruleSet.Description;
            this.Rules = new List<WindowsAuditRule>();

            WindowsAuditRule entry;
            foreach(var rule in ruleSet.Rules)
            {
                entry = rule;
                this.Rules.Add(entry);
            }

            this.Hash = ruleSet.Hash;
        }

        public static implicit operator WindowsAuditRuleSet(CloudSAAS.Shared.Model.WindowsAuditRuleSet ruleSet)
        {
            return new WindowsAuditRuleSet(ruleSet);
        }

        [XmlElement("Id")]
        public Guid WindowsAuditRuleSetId { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }

        /// <summary>
        /// XmlElement on a list writes each rule as its own &lt;Rule&gt; element directly under the
        /// root, with no wrapping element.
        /// </summary>
        [XmlElement("Rule")]
        public List<WindowsAuditRule> Rules { get; set; }

        [XmlAttribute("Hash")]
        public string Hash { get; set; }

        /// <summary>
        /// The text is turned into UTF-16 bytes, the encoding UpdateWindowsAuditRuleSet serializes
        /// with, before XmlSerializer reads it. Malformed XML makes Deserialize throw
        /// InvalidOperationException, and neither that nor a null string is caught here.
        /// </summary>
        public static WindowsAuditRuleSet FromXml(string xmlString)
        {
            WindowsAuditRuleSet ruleSet = null;
            
            using (MemoryStream memStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(xmlString)))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(WindowsAuditRuleSet));
                ruleSet = (WindowsAuditRuleSet)xmlSerializer.Deserialize(memStream);
            }

            return ruleSet;
        }
    }

    public sealed class WindowsAuditRuleSetManager
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static volatile WindowsAuditRuleSetManager instance;
        private static object syncRoot = new Object();
        private static string WindowsAuditRuleSetLocation
        {
            get { return System.IO.Path.Combine(PrileFenConfiguration.AppDataDirectory, "WindowsAuditRuleSets"); }
        }

        private WindowsAuditRuleSetManager()
        {
        }

        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists. The storage
        /// folder is created inside that lock, so it is checked only by the access that finds no
        /// instance.
        /// </summary>
        public static WindowsAuditRuleSetManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new WindowsAuditRuleSetManager();

                        if (!System.IO.Directory.Exists(WindowsAuditRuleSetLocation))
                            System.IO.Directory.CreateDirectory(WindowsAuditRuleSetLocation);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Builds the file name from the default hyphenated Guid format, e.g.
        /// 6b29fc40-ca47-1067-b31d-00dd010662da.xml. It logs the folder at Info on every call.
        /// </summary>
        private static string PathForWindowsAuditRuleSet(Guid WindowsAuditRuleSetId)
        {
            logger.InfoFormat("WindowsAuditRuleSet location is: {0}", WindowsAuditRuleSetLocation);
            return System.IO.Path.Combine(WindowsAuditRuleSetLocation, string.Format("{0}.xml", WindowsAuditRuleSetId));
        }

        /// <summary>
        /// Exceptions from the data provider are logged and become null, so callers get null both
        /// for a missing set and for a failure.
        /// </summary>
        public WindowsAuditRuleSet LoadWindowsAuditRuleSet(Guid WindowsAuditRuleSetId)
        {
            try
            {                
                return WindowsAuditRuleSetFromId(WindowsAuditRuleSetId);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Unable to read WindowsAuditRuleSet with id {0}.", WindowsAuditRuleSetId.ToString()), ex);
                return null;
            }
        }

        /// <summary>
        /// A local file takes precedence: the provider is asked only when no file exists, and what
        /// it returns is not written to disk here. Provider exceptions are not caught in this
        /// method.
        /// </summary>
        private static WindowsAuditRuleSet WindowsAuditRuleSetFromId(Guid WindowsAuditRuleSetId)
        {
            string filePath = PathForWindowsAuditRuleSet(WindowsAuditRuleSetId);
            if (!File.Exists(filePath))
            {
                var dataProvider = DataProviderFactory.GetDataProvider();
                var providerRuleSet = dataProvider.GetWindowsAuditRuleSet(WindowsAuditRuleSetId);
                var windowsAudit = providerRuleSet == null ? null : (WindowsAuditRuleSet)providerRuleSet;
                if (windowsAudit == null)
                {
                    logger.InfoFormat("Failed to find WindowsAuditRuleSet {0}", WindowsAuditRuleSetId.ToString());
                }
                return windowsAudit;
            }

            // Load the file from disk
            try
            {
                // Read or parse errors are logged and return null, and the provider is not
                // consulted for that id in this case.
                string xmlString = File.ReadAllText(filePath);

                //Convert string to stream
                WindowsAuditRuleSet tempWindowsAuditRuleSet = WindowsAuditRuleSet.FromXml(xmlString);

                return tempWindowsAuditRuleSet;
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Unable to read WindowsAuditRuleSet from file {0}.", filePath), ex);
                return null;
            }
        }

        /// <summary>
        /// existingHash is cleared first so it is set on every return path, and it stays empty when
        /// no set is found. The match is ordinal and ignores case, so "AB12" equals "ab12". A null
        /// expectedHash throws inside the try and yields false.
        /// </summary>
        public bool CheckWindowsAuditRuleSetHash(Guid WindowsAuditRuleSetId, string expectedHash, out string existingHash)
        {
            existingHash = string.Empty;
            try
            {
                WindowsAuditRuleSet tempWindowsAuditRuleSet = WindowsAuditRuleSetFromId(WindowsAuditRuleSetId);

                if (tempWindowsAuditRuleSet == null)
                {
                    logger.InfoFormat("WindowsAuditRuleSet {0} was returned null", WindowsAuditRuleSetId.ToString());
                    return false;
                }

                existingHash = tempWindowsAuditRuleSet.Hash;
                return expectedHash.Equals(existingHash, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                logger.Error("CheckWindowsAuditRuleSetHash exception.", ex);
                return false;
            }
        }

        /// <summary>
        /// Serializes the whole set and replaces the file for its id. Failures are logged and not
        /// rethrown, so the caller cannot tell whether the write happened.
        /// </summary>
        public void UpdateWindowsAuditRuleSet(WindowsAuditRuleSet windowsAuditRuleSet, string WindowsAuditRuleSetHash)
        {
            try
            {
                string filePath = PathForWindowsAuditRuleSet(windowsAuditRuleSet.WindowsAuditRuleSetId);
                logger.InfoFormat("Writing WindowsAuditRuleSet {0} to file {1}.", windowsAuditRuleSet.WindowsAuditRuleSetId.ToString(), filePath);

                //Convert stream to string
                string xmlString = null;

                MemoryStream memStream = new MemoryStream();

                // The writer encodes as UTF-16. Reading the bytes after the writer is disposed
                // still works, because ToArray is allowed on a closed MemoryStream.
                using (System.Xml.XmlTextWriter textWriter = new System.Xml.XmlTextWriter(memStream, System.Text.Encoding.Unicode))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(WindowsAuditRuleSet));
                    xmlSerializer.Serialize(textWriter, windowsAuditRuleSet);
                    memStream = textWriter.BaseStream as MemoryStream;
                }
                if (memStream != null)
                {
                    xmlString = System.Text.Encoding.Unicode.GetString(memStream.ToArray());
                }

                // The text is saved with File.WriteAllText's default encoding, and FromXml turns
                // it back into UTF-16 bytes when it is read.
                File.WriteAllText(filePath, xmlString);
            }
            catch (Exception ex)
            {
                logger.Error("Unable to save WindowsAuditRuleSet to file.", ex);
            }
        }
    }
}
