/*
 * Holds one name and value pair passed to a policy, written as Name and Value XML elements.
 */
using System.ComponentModel.Design;
using log4net;
using System.Xml.Serialization;


using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{
    [XmlRoot("WindowsServiceComplianceEntryWrapper")]
    public class PolicyParameter
    {

        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("Value")]
        public string Value { get; set; }
    }
}
