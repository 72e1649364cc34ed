// Stands in for the agent's server transport (the DataProvider plugin that DataProviderFactory
// loads as <Transport>.dll), written for this project. What the server would send is read from
// files in one folder, the appSetting TransportFolder (relative to the program's folder):
//   <policy id>.amp        a policy document (GetPolicy)
//   CustomObjects.xml      the custom view definitions, a List<CustomObject> (GetCustomObjects)
//   <set id>.xml           a template or compliance set of the type asked for (XmlSerializer)
// and what the agent sends the server is written there:
//   Events.xml             the events raised on the agent (SendEvent), <Events><Event .../></Events>
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using CloudSAAS.Shared.Model;
using DataProvider.Core;

namespace FolderTransport
{
    public class FolderDataProvider : IAgentDataProvider
    {
        /// <summary>The folder holding the server's documents.</summary>
        public static string Folder
        {
            get { return Path.GetFullPath(ConfigurationManager.AppSettings["TransportFolder"] ?? "server", AppContext.BaseDirectory); }
        }

        public DataProviderClientType ClientType { get; private set; }

        public bool Connected { get; private set; }

        public void SetDataProviderClientType(DataProviderClientType clientType)
        {
            ClientType = clientType;
        }

        public bool ValidateAgentProvider()
        {
            return Directory.Exists(Folder);
        }

        public bool RepairDataProvider()
        {
            Directory.CreateDirectory(Folder);
            return true;
        }

        public void Connect(bool value)
        {
            Connected = value;
        }

        public void Close()
        {
            Connected = false;
        }

        /// <summary>0 and the document when the folder holds &lt;id&gt;.amp, otherwise 1.</summary>
        public int GetPolicy(string id, ref string xml)
        {
            string path = Path.Combine(Folder, id + ".amp");
            if (!File.Exists(path))
                return 1;
            xml = File.ReadAllText(path);
            return 0;
        }

        public IList<CustomObject> GetCustomObjects()
        {
            return Read<List<CustomObject>>("CustomObjects.xml") ?? new List<CustomObject>();
        }

        public WindowsApplicationComplianceSet GetWindowsApplicationComplianceSet(Guid id)
        {
            return Read<WindowsApplicationComplianceSet>(id + ".xml");
        }

        public WindowsAuditRuleSet GetWindowsAuditRuleSet(Guid id)
        {
            return Read<WindowsAuditRuleSet>(id + ".xml");
        }

        public WindowsPerformanceTemplateSet GetWindowsPerformanceTemplateSet(Guid id)
        {
            return Read<WindowsPerformanceTemplateSet>(id + ".xml");
        }

        public WindowsServiceComplianceSet GetWindowsServiceComplianceSet(Guid id)
        {
            return Read<WindowsServiceComplianceSet>(id + ".xml");
        }

        /// <summary>
        /// Takes an event raised on the agent (the PrileFenEvent step) to the server: appends it to
        /// Events.xml. 0 on success.
        /// </summary>
        public int SendEvent(string name, string details, string severity, string source, string category, string date)
        {
            string path = Path.Combine(Folder, "Events.xml");
            XDocument events = File.Exists(path) ? XDocument.Load(path) : new XDocument(new XElement("Events"));
            events.Root.Add(new XElement("Event", new XAttribute("Name", name ?? ""), new XAttribute("Details", details ?? ""),
                new XAttribute("Severity", severity ?? ""), new XAttribute("Source", source ?? ""),
                new XAttribute("Category", category ?? ""), new XAttribute("Date", date ?? "")));
            events.Save(path);
            return 0;
        }

        /// <summary>The file deserialized as T, or null when the folder does not hold it.</summary>
        private static T Read<T>(string fileName) where T : class
        {
            string path = Path.Combine(Folder, fileName);
            if (!File.Exists(path))
                return null;
            using (var stream = File.OpenRead(path))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }
    }
}
