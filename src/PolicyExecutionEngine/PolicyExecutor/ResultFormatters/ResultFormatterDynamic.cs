/*
 * Turns one value, stored through SetValue, into either an XML fragment (ToXml) or indented text
 * (ToText). ToXml chooses a path by the value's runtime kind. An array yields one element per
 * usable item, and a PowerShell PSObject becomes one element whose properties HandlePSObject turns
 * into attributes or child elements. Other serializable reference types go through XmlSerializer,
 * and anything else becomes a value attribute. The element name is fixed at construction and used
 * for every top-level element. ToXml builds new output on each call, while ToText appends to the
 * instance's StringBuilder.
 */
using log4net;
using PolicyExecutor;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace PolicyExecutionEngine.PolicyExecutor.ResultFormatters
{
    public class ResultFormatterDynamic : IResultsFormatter
    {
        private object m_val;
        /// <summary>
        /// Only ToText writes here and it is never cleared, so a second ToText call on the same
        /// instance returns the first call's text followed by the new lines.
        /// </summary>
        private StringBuilder sb = new StringBuilder();
        private string elementName = "object";
        /// <summary>
        /// The name given here is used for every top-level element that ToXml creates.
        /// </summary>
        public ResultFormatterDynamic(string elementName = "object")
        {
            this.elementName = elementName;
        }
        public void SetValue(object val)
        {
            m_val = val;
        }

        public string ToXml()
        {
            // This block only logs which kind of value arrived; the branches below test the kinds
            // again and do the work.
            log.DebugFormat("ResultFormatterDynamic::ToXml for object with element name: {0}", elementName); 
            if (m_val is null)
            {
                log.Debug("Is Null");
            }
            else if (m_val is Array)
            {
                log.DebugFormat("Is Array with length: {0}", (m_val as Array).Length);
            }
            else if (m_val is PSObject)
            {
                log.Debug("Is PSObject");
            }
            else if (m_val.GetType().IsSerializable)
            {
                log.Debug("Is Serializable");
            }
            
            // Holds the top-level elements in input order until they are joined at the end.
            IList<XElement> outputElementList = new List<XElement>();
            if (m_val is Array)
            {
                foreach (object obj in m_val as Array)
                {
                    if (!(obj is null))
                    {
                        try
                        {
                            // Each non-null item gets its own element; a failure while building it
                            // is logged and only that item is lost, the loop continues.
                            XElement outputElement = new XElement(elementName);
                            // Items that are neither PSObject nor string add nothing here, so
                            // their empty element is discarded by the check below.
                            if (obj is PSObject)
                                HandlePSObject(obj as PSObject, outputElement);
                            else if (obj is string)
                                outputElement.Add(new XAttribute("value", obj as string));

                            // Elements with no attributes and no child elements are dropped. A
                            // PSObject whose members all failed or were empty is lost here.
                            if (outputElement.Attributes().Count() > 0 || outputElement.HasElements)
                            {
                                outputElementList.Add(outputElement);
                            }
                        }
                        catch(Exception ex)
                        {
                            log.Error(ex);
                        }
                    }
                }
            }
            else if (m_val is PSObject)
            {
                // Unlike array items, a single PSObject is kept even if HandlePSObject adds
                // nothing, giving an empty element such as <object />.
                XElement outputElement = new XElement(elementName);
                HandlePSObject(m_val as PSObject, outputElement);
                outputElementList.Add(outputElement);
            }
            else if (m_val.GetType().IsSerializable && !m_val.GetType().IsValueType && m_val.GetType() != typeof(string))
            {
                var xmlSerializer = new XmlSerializer(m_val.GetType());

                using (var memoryStream = new System.IO.MemoryStream())
                {
                    xmlSerializer.Serialize(memoryStream, m_val);
                    // The stream must be rewound after serializing, otherwise the reader starts at
                    // the end and finds no XML to load.
                    memoryStream.Position = 0;

                    using (var xmlReader = XmlReader.Create(memoryStream))
                    {
                        var outputElement = new XElement(elementName);
                        // The serialized document's root is nested inside the wrapper element, so
                        // the result is one named element holding the serializer's XML.
                        var childElement = XElement.Load(xmlReader);
                        outputElement.Add(childElement);
                        outputElementList.Add(outputElement);
                    }
                }
            }
            else
            {
                XElement outputElement = new XElement(elementName);
                // For example, an int 42 with the default name yields <object value="42" />.
                outputElement.Add(new XAttribute("value", m_val.ToString()));
                outputElementList.Add(outputElement);
            }

            // Elements are joined with no enclosing root, so several results form a run of sibling
            // elements: two strings "a" and "b" give <object value="a" /><object value="b" />.
            StringBuilder sb2 = new StringBuilder();
            foreach (XElement outEl in outputElementList)
                sb2.Append(outEl.ToString());

            return sb2.ToString();
        }

        private void HandlePSObject(PSObject element, XElement outElement)
        {
            foreach(PSMemberInfo psinfo in element.Members)
            {
                // Only property-style members are copied; methods and other member types are
                // ignored.
                if (psinfo.MemberType == PSMemberTypes.Property  || 
                    psinfo.MemberType == PSMemberTypes.NoteProperty ||
                    psinfo.MemberType == PSMemberTypes.CodeProperty ||
                    psinfo.MemberType == PSMemberTypes.AliasProperty)
                    try
                    {
                        object val = psinfo.Value;
                        // Null or empty string properties are skipped, so they produce no
                        // attribute at all rather than an empty one.
                        if (psinfo.TypeNameOfValue == "System.String" && string.IsNullOrEmpty(Convert.ToString(val)))
                            continue;

                        if (val == null)
                            continue;

                        if (val is DateTime)
                        {
                            var dt = (DateTime)(val);
                            // Local times are converted to UTC before formatting, while Utc and
                            // Unspecified values are written unchanged. The invariant culture
                            // keeps the text the same on every machine.
                            if(dt.Kind == DateTimeKind.Local)
                            {
                                dt = dt.ToUniversalTime();
                            }
                            outElement.Add(new XAttribute(psinfo.Name, dt.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                        }
                        else if (val.GetType().IsSerializable && !val.GetType().IsValueType && val.GetType() != typeof(string) && val.GetType() != typeof(PSObject))
                        {
                            var xmlSerializer = new XmlSerializer(val.GetType());

                            using (var memoryStream = new System.IO.MemoryStream())
                            {
                                XElement childOutputElement = new XElement(psinfo.Name);
                                xmlSerializer.Serialize(memoryStream, val);
                                memoryStream.Position = 0;

                                using (var xmlReader = XmlReader.Create(memoryStream))
                                {
                                    var childElement = XElement.Load(xmlReader);                                    
                                    childOutputElement.Add(childElement);
                                }
                                outElement.Add(childOutputElement);
                            }
                        }
                        else
                        {
                            // Everything else, including value types and strings, becomes an
                            // attribute named after the property with its ToString text.
                            outElement.Add(new XAttribute(psinfo.Name, val.ToString()));
                        }
                    }
                    catch(Exception ex)
                    {
                        log.Error(ex);
                    }
                                
            }
        }

        public string ToText(int indent)
        {
            // In an array, only PSObject items are written, one line per member of any type as
            // "Name: Value", always indented nine spaces whatever indent is; other items are
            // skipped.
            if (m_val is Array)
            {
                foreach (object obj in m_val as Array)
                {
                    if (!(obj is null) && obj is PSObject)
                    {
                        PSObject element = obj as PSObject;
                        // iterate through the psobject members
                        foreach (PSMemberInfo psinfo in element.Members)
                        {
                            sb.AppendLine(Indent(9) + psinfo.Name + ": " + psinfo.Value);
                        }
                    }
                }
            }
            else
            {
                // A value that is not an array is written as one line, indented by indent spaces.
                sb.AppendLine(Indent(indent) + m_val.ToString());
            }
            
            return sb.ToString();
        }
        static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns count spaces, e.g. Indent(3) gives three spaces; PadLeft throws for a negative
        /// count.
        /// </summary>
        public static string Indent(int count)
        {
            return "".PadLeft(count);
        }
    }
}
