/*
 * Serializes a TemplateSet, or any subclass, because the serializer is built from the runtime
 * type. The result is an XML string with no declaration, and mapping the empty prefix to the empty
 * namespace keeps the xsi and xsd declarations off the root.
 */
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace PolicyExecutionEngine.PolicyExecutor.Templates
{
    public class TemplateSet
    {
        public string ToXmlString()
        {
            var xmlWriterSettings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Auto
            };

            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            var serializer = new XmlSerializer(GetType());

            var sb = new StringBuilder();
            var xmlTextWriter = XmlWriter.Create(sb, xmlWriterSettings);
            serializer.Serialize(xmlTextWriter, this, ns);

            return sb.ToString();
        }
    }

    class TemplateHelper
    {
    }
}
