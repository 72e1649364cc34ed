/*
 * Converts objects to and from XML elements with DataContractSerializer, choosing the contract by
 * the type argument T rather than the runtime type. ToXElement writes into an in-memory XDocument
 * and returns its root. FromXElement re-encodes the element's text as UTF-8 and deserializes it,
 * so reading back needs the same or a contract-compatible T.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ExtensionMethods
{
    public static class ExtensionMethods
    {
        public static XElement ToXElement<T>(this T obj)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (TextWriter streamWriter = new StreamWriter(memoryStream))
                {
                    var serializer = new DataContractSerializer(typeof(T));
                    var doc = new XDocument();
                    using (var writer = doc.CreateWriter())
                        serializer.WriteObject(writer, obj);
                    // The root is read after the XmlWriter is disposed, and disposing flushes the
                    // serialized content into doc.
                    return doc.Root;
                }
            }
        }

        public static T FromXElement<T>(this XElement xElement)
        {
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(xElement.ToString())))
            {
                var serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(memoryStream);
            }
        }
    }
}
