/*
 * Defines the XML form of Windows performance template sets, a singleton that stores and finds
 * them, and a workflow activity that passes a set to a script.
 * WindowsPerformanceTemplateSetManager looks a set up from "<id>.xml" under the application data
 * directory and falls back to the data provider only when no file exists. It writes sets back to
 * that file. The Performance activity takes its rules as either a bare id or a set's XML and tries
 * to replace them with the manager's version. It then escapes one quote character and hands the
 * XML, with its event and result arguments, to ExecuteDebug.
 */
using System.Collections.Generic;
using System.Activities;
using log4net;
using System.Reflection;
using System.Collections;
using PolicyExecutionEngine.PolicyExecutor.Templates;
using CloudSAAS.Shared.Model;
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using GVCommon;

namespace PolicyExecutor
{
    [XmlRoot("WindowsPerformanceTemplateEntryWrapper")]
    public class WindowsPerformanceTemplateEntry
    {
        public WindowsPerformanceTemplateEntry() { }

        /// <summary>
        /// Copies counter, severity, both thresholds and description from the model template; a
        /// null argument throws NullReferenceException.
        /// </summary>
        public WindowsPerformanceTemplateEntry(CloudSAAS.Shared.Model.WindowsPerformanceTemplate templateEntry)
        {
            this.Counter = templateEntry.Counter;
            this.EventSeverity = templateEntry.EventSeverity;
            this.ThresholdGreaterThan = templateEntry.ThreshholdGreaterThan;
            this.ThresholdLessThan = templateEntry.ThreshholdLessThan;
            this.Description = templateEntry.Description;
        }

        public static implicit operator WindowsPerformanceTemplateEntry(CloudSAAS.Shared.Model.WindowsPerformanceTemplate template)
        {
            return new WindowsPerformanceTemplateEntry(template);
        }

        [System.Xml.Serialization.XmlElement("Counter")]
        public string Counter { get; set; }

        [System.Xml.Serialization.XmlElement("Description")]
        public string Description { get; set; }

        [System.Xml.Serialization.XmlElement("EventSeverity")]
        public PrileFenEventSeverity EventSeverity { get; set; }

        /// <summary>
        /// Nullable, so an entry whose XML omits this element deserializes with null here rather
        /// than 0.
        /// </summary>
        [System.Xml.Serialization.XmlElement("ThresholdGreaterThan")]
        public int? ThresholdGreaterThan { get; set; }

        [System.Xml.Serialization.XmlElement("ThresholdLessThan")]
        public int? ThresholdLessThan { get; set; }
    }

    [XmlRoot("WindowsPerformanceTemplateSet")]
    public class WindowsPerformanceTemplateSet : TemplateSet
    {
        public WindowsPerformanceTemplateSet() { }

        /// <summary>
        /// Unlike the audit rule set, a null model set is rejected explicitly with a
        /// NullReferenceException that carries a message. Entries are converted one by one through
        /// the entry's implicit operator in source order, and a null Templates collection still
        /// throws.
        /// </summary>
        public WindowsPerformanceTemplateSet(CloudSAAS.Shared.Model.WindowsPerformanceTemplateSet templateSet)
        {
            if (templateSet != null)
            {
                this.WindowsPerformanceTemplateSetId = templateSet.Id;
                this.Name = templateSet.Name;
                this.Description = templateSet.Description;
                this.Templates = new List<WindowsPerformanceTemplateEntry>();

                WindowsPerformanceTemplateEntry entry;
                foreach (CloudSAAS.Shared.Model.WindowsPerformanceTemplate wTemplate in templateSet.Templates)
                {
                    entry = wTemplate;
                    this.Templates.Add(entry);
                }

                this.Hash = templateSet.Hash;
            }
            else
            {
                throw new NullReferenceException("WindowsPerformance Template Set is null, cannot create windows performance template set");
            }
        }

        public static implicit operator WindowsPerformanceTemplateSet(CloudSAAS.Shared.Model.WindowsPerformanceTemplateSet templateSet)
        {
            return new WindowsPerformanceTemplateSet(templateSet);
        }

        [XmlElement("Id")]
        public Guid WindowsPerformanceTemplateSetId { get; set; }

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Each entry is serialized as its own &lt;Templates&gt; element directly under the root,
        /// because XmlElement on a list writes no wrapper.
        /// </summary>
        [XmlElement("Templates")]
        public List<WindowsPerformanceTemplateEntry> Templates { get; set; }

        [XmlAttribute("Hash")]
        public string Hash { get; set; }

        /// <summary>
        /// Encodes the text as UTF-16 bytes to match what the manager writes. Invalid XML throws
        /// InvalidOperationException from Deserialize and is not caught here, which
        /// Performance.Execute relies on for its non-id branch.
        /// </summary>
        public static WindowsPerformanceTemplateSet FromXml(string xmlString)
        {
            WindowsPerformanceTemplateSet templateSet = null;

            using (MemoryStream memStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(xmlString)))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(WindowsPerformanceTemplateSet));
                templateSet = (WindowsPerformanceTemplateSet)xmlSerializer.Deserialize(memStream);
            }

            return templateSet;
        }
    }

    public sealed class WindowsPerformanceTemplateSetManager
    {
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// volatile, so the unlocked read in Instance never sees a reference to a partly built
        /// manager.
        /// </summary>
        private static volatile WindowsPerformanceTemplateSetManager instance;
        private static object syncRoot = new Object();
        private static string WindowsPerformanceTemplateSetLocation
        {
            get { return System.IO.Path.Combine(PrileFenConfiguration.AppDataDirectory, "WindowsPerformanceTemplateSets"); }
        }

        private WindowsPerformanceTemplateSetManager()
        {
        }

        /// <summary>
        /// Only the first access that finds instance null takes the lock and ensures the storage
        /// folder exists. Later accesses return the cached instance without checking the folder
        /// again.
        /// </summary>
        public static WindowsPerformanceTemplateSetManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new WindowsPerformanceTemplateSetManager();

                        if (!System.IO.Directory.Exists(WindowsPerformanceTemplateSetLocation))
                            System.IO.Directory.CreateDirectory(WindowsPerformanceTemplateSetLocation);
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// The file name is the id in the default hyphenated Guid format plus ".xml", e.g.
        /// 6b29fc40-ca47-1067-b31d-00dd010662da.xml. The folder is logged on every call.
        /// </summary>
        private static string PathForWindowsPerformanceTemplateSet(Guid WindowsPerformanceTemplateSetId)
        {
            logger.InfoFormat("WindowsPerformanceTemplateSet location is: {0}", WindowsPerformanceTemplateSetLocation);
            return System.IO.Path.Combine(WindowsPerformanceTemplateSetLocation, string.Format("{0}.xml", WindowsPerformanceTemplateSetId));
        }

        /// <summary>
        /// Turns any exception, including one from the data provider, into a logged error and a
        /// null result, so null covers both "not found" and "failed".
        /// </summary>
        public WindowsPerformanceTemplateSet LoadWindowsPerformanceTemplateSet(Guid WindowsPerformanceTemplateSetId)
        {
            try
            {
                return WindowsPerformanceTemplateSetFromId(WindowsPerformanceTemplateSetId);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Unable to read WindowsPerformanceTemplateSet with id {0}.", WindowsPerformanceTemplateSetId.ToString()), ex);
                return null;
            }
        }

        /// <summary>
        /// Disk wins: the provider is asked only when "&lt;id&gt;.xml" does not exist, and its
        /// answer is returned without being saved. Provider exceptions are not caught here.
        /// </summary>
        private static WindowsPerformanceTemplateSet WindowsPerformanceTemplateSetFromId(Guid WindowsPerformanceTemplateSetId)
        {
            string filePath = PathForWindowsPerformanceTemplateSet(WindowsPerformanceTemplateSetId);
            if (!File.Exists(filePath))
            {
                var dataProvider = PolicyExecutionEngine.DataProvider.DataProviderFactory.GetDataProvider();
                var providerTemplateSet = dataProvider.GetWindowsPerformanceTemplateSet(WindowsPerformanceTemplateSetId);
                // The implicit operator builds the local set. A null provider result stays null
                // instead of reaching the constructor, which would throw.
                var windowsPerfTemplateSet = providerTemplateSet == null ? null : (WindowsPerformanceTemplateSet)providerTemplateSet;
                if (windowsPerfTemplateSet == null)
                {
                    logger.InfoFormat("Failed to find WindowsPerformanceTemplateSet {0}", WindowsPerformanceTemplateSetId.ToString());
                }

                return windowsPerfTemplateSet;
            }

            // Load the file from disk
            try
            {
                // Decodes the same way as WindowsPerformanceTemplateSet.FromXml, done inline. A
                // read or parse failure is logged and returns null without trying the provider.
                string xmlString = File.ReadAllText(filePath);

                //Convert string to stream
                WindowsPerformanceTemplateSet tempWindowsPerformanceTemplateSet = null;
                using (MemoryStream memoryStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(xmlString)))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(WindowsPerformanceTemplateSet));
                    tempWindowsPerformanceTemplateSet = (WindowsPerformanceTemplateSet)xmlSerializer.Deserialize(memoryStream);
                }

                return tempWindowsPerformanceTemplateSet;
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Unable to read WindowsPerformanceTemplateSet from file {0}.", filePath), ex);
                return null;
            }
        }

        /// <summary>
        /// existingHash starts empty so the out value is set on every path. The comparison is
        /// ordinal and case-insensitive, e.g. expected "9F3A" matches stored "9f3a". A missing set,
        /// a null expectedHash or any lookup exception returns false.
        /// </summary>
        public bool CheckWindowsPerformanceTemplateSetHash(Guid WindowsPerformanceTemplateSetId, string expectedHash, out string existingHash)
        {
            existingHash = string.Empty;
            try
            {
                WindowsPerformanceTemplateSet tempWindowsPerformanceTemplateSet = WindowsPerformanceTemplateSetFromId(WindowsPerformanceTemplateSetId);

                if (tempWindowsPerformanceTemplateSet == null)
                {
                    logger.InfoFormat("WindowsPerformanceTemplateSet {0} was returned null", WindowsPerformanceTemplateSetId.ToString());
                    return false;
                }

                existingHash = tempWindowsPerformanceTemplateSet.Hash;
                return expectedHash.Equals(existingHash, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                logger.Error("CheckWindowsPerformanceTemplateSetHash exception.", ex);
                return false;
            }
        }

        /// <summary>
        /// Serializes the set to UTF-16 in memory, decodes it to a string and overwrites the file
        /// for the set's id. Exceptions are logged and swallowed, so the caller cannot see a failed
        /// write.
        /// </summary>
        public void UpdateWindowsPerformanceTemplateSet(WindowsPerformanceTemplateSet windowsPerformanceTemplateSet, string WindowsPerformanceTemplateSetHash)
        {
            try
            {
                string filePath = PathForWindowsPerformanceTemplateSet(windowsPerformanceTemplateSet.WindowsPerformanceTemplateSetId);
                logger.InfoFormat("Writing WindowsPerformanceTemplateSet {0} to file {1}.", windowsPerformanceTemplateSet.WindowsPerformanceTemplateSetId.ToString(), filePath);

                //Convert stream to string
                string xmlString = null;

                MemoryStream memStream = new MemoryStream();

                using (XmlTextWriter textWriter = new XmlTextWriter(memStream, System.Text.Encoding.Unicode))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(WindowsPerformanceTemplateSet));
                    xmlSerializer.Serialize(textWriter, windowsPerformanceTemplateSet);
                    // BaseStream is the same MemoryStream passed to the writer, and ToArray still
                    // works after the writer has closed it.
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
                logger.Error("Unable to save WindowsPerformanceTemplateSet to file.", ex);
            }
        }
    }

    /// <summary>
    /// A workflow activity whose Execute resolves the performance template set to XML and builds
    /// the ScriptArgument list passed to ExecuteDebug.
    /// </summary>
    public sealed class Performance : ScriptActivity
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Performance()
        {
            base.DisplayName = "Performance";
        }

        /// <summary>
        /// Rule-set input; its string form is either a template-set id or the set's XML.
        /// </summary>
        public InArgument<WindowsPerformanceTemplate> PerformanceRules { get; set; }
        public string PerformanceRules_DisplayArg { get; set; }
        public InArgument<object> PerformanceRules_Item { get; set; }
        public string PerformanceRules_ItemProp { get; set; }
        public OutArgument<IEnumerable<dynamic>> GVEvents { get; set; }
        public OutArgument<IEnumerable<dynamic>> Events { get; set; }

        #region ActivityDesigner methods

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        #endregion

        /// <summary>
        /// Steps run in this order: resolve the template XML, double each ’ (so it’s becomes
        /// it’’s), then add PerformanceRules, GVEvents, Events and Result to the list before
        /// ExecuteDebug is called with it.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();

            // Emptied at the start of each run so nothing from a previous Execute remains in it.
            m_dicRunParameters.Clear();

            //Load template
            WindowsPerformanceTemplate templateXml = PerformanceRules.Get(context);
            /**Get PerformanceTemplateSet*/
            string xmlString = templateXml.ToString();
            // Guid.TryParse resets this to Guid.Empty on failure, so in the XML branch the warning
            // below logs an empty id.
            Guid templateSetId = Guid.Empty;
            try
            {
                logger.DebugFormat("Windows Performance Template loading Windows Performance Template From Xml/Id'{0}'", xmlString);
                // A string that parses as a Guid is treated as a set id and replaced with the
                // loaded set's XML.
                if (Guid.TryParse(xmlString, out templateSetId))
                {
                    var tempLateSet = WindowsPerformanceTemplateSetManager.Instance.LoadWindowsPerformanceTemplateSet(templateSetId);
                    xmlString = tempLateSet.ToXmlString();
                }
                else
                {
                    // Otherwise the text is read as a set. If it carries a non-empty Id, the
                    // manager's copy for that Id (file first, then provider) replaces the incoming
                    // XML. Without an Id, the incoming XML is kept unchanged.
                    var tempLateSet = WindowsPerformanceTemplateSet.FromXml(xmlString);
                    if (tempLateSet != null)
                    {
                        if (tempLateSet.WindowsPerformanceTemplateSetId != Guid.Empty)
                        {
                            var resultTempLateSet = WindowsPerformanceTemplateSetManager.Instance.LoadWindowsPerformanceTemplateSet(tempLateSet.WindowsPerformanceTemplateSetId);
                            xmlString = resultTempLateSet.ToXmlString();
                        }
                        else
                        {
                            logger.WarnFormat("Windows Performance Id is empty loaded from xml! XML:{0}", xmlString);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading or converting is only logged. xmlString then keeps the
                // value it had before the failing step, which is the incoming text when nothing
                // was replaced.
                logger.Warn(string.Format("Unable to get latest Performance Template Set with rule id: {0}.", templateSetId.ToString()), ex);
            }
            //Handle single quotes for Stored Procedures
            xmlString = xmlString.Replace("’", "’’");

            // Add Scriptargument for PerformanceRules to enable incoming external events to update the rules
            // and to control which activity handles the incoming events
            argList.Add(new ScriptArgument(
                "PerformanceRules",
                PerformanceRules_ItemProp,
                typeof(WindowsPerformanceTemplate),
                xmlString,
                PerformanceRules.Direction.ToString(),
                true));
            // Registers the same escaped XML under "PerformanceRules" as the ScriptArgument added
            // just above, so both carry identical text.
            AddLinkedOjbect("PerformanceRules", xmlString);

            // GVEvents results are formatted with the listed column names under "GVAlert", while
            // Events is added without a formatter.
            argList.Add(new ScriptArgument("GVEvents", typeof(IEnumerable<dynamic>), context, GVEvents,
                false, new ResultsFormatterDic(new string[] { "Name", "Severity", "Source", "Category", "Date", "FoundValue", "LessThanValue", "GreaterThanValue", "Perfmon" }, "GVAlert")
                ));
            argList.Add(new ScriptArgument("Events", typeof(IEnumerable<dynamic>), context, Events));

            argList.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(argList);
        }
    }
}
