/*
 * Formatters that turn a script's returned value into a dictionary, an XML fragment or indented
 * text. A caller creates one with output element names, sets the value with SetValue, then asks
 * for a form. ResultFormatterString handles one scalar value under a single element name.
 * ResultsFormatterDic handles a PSObject, or an array of PSObjects, strings or plain objects, and
 * reads each named property through PowerShell members or reflection. Both keep a StringBuilder
 * field across calls, so ToText output accumulates.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Text;
using log4net;
using System.Reflection;

namespace PolicyExecutor
{
    public class ResultFormatterString : IResultsFormatter
    {
        private string m_strOutputElement;
        private Object m_val;
        public ResultFormatterString(string outputElement, ResultFormatterString.StringResultType type = StringResultType.Object)
        {
            m_strOutputElement = outputElement;
            stringResultType = type;
        }
        public Dictionary<string, string> ToCollection()
        {
            // m_val must be set to a non-null value before this is called.
            return new Dictionary<string, string>() { { m_strOutputElement, m_val.ToString() } };
        }
        public void SetValue(object val)
        {
            m_val = val;
        }
        /// <summary>
        /// Drops only spaces, tabs, carriage returns and line feeds, so an element name can be used
        /// as an XML attribute name; "Free Space" becomes "FreeSpace".
        /// </summary>
        static public string RemoveBlanks(string str)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                switch (c)
                {
                    case ' ':
                    case '\t':
                    case '\r':
                    case '\n':
                        continue;
                    default:
                        break;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
        public enum StringResultType
        {
            Object,
            Attribute,
        }
        private StringResultType stringResultType;
        public string ToXml()
        {
            if (StringResultType.Object == stringResultType)
            {
                // Object style puts the value in an attribute named after the element; "Free
                // Space" with value 5 gives <object FreeSpace="5" />, while Attribute style gives
                // <attribute name="FreeSpace" value="5" />.
                return new XElement("object", new XAttribute(PolicyExecutor.ResultFormatterString.RemoveBlanks(m_strOutputElement), m_val.ToString())).ToString();
            }
            else if (StringResultType.Attribute == stringResultType)
            {
                return new XElement("attribute", new XAttribute("name", PolicyExecutor.ResultFormatterString.RemoveBlanks(m_strOutputElement)), new XAttribute("value", m_val.ToString())).ToString();
            }
            else
            {
                throw new Exception("stringResultType must be specified.");
            }
        }
        /// <summary>
        /// Kept for the object's lifetime, so each ToText call appends a line and returns all text
        /// so far; ToText(2) twice with value 5 gives two lines of "  5".
        /// </summary>
        StringBuilder sb = new StringBuilder();
        public string ToText(int indent)
        {
            sb.AppendLine(Indent(indent) + m_val.ToString());
            return sb.ToString();
        }
        public static string Indent(int count)
        {
            // Returns count spaces; Indent(3) gives "   ".
            return "".PadLeft(count);
        }

    }
    public class ResultsFormatterDic : IResultsFormatter
    {
        IList<string> m_lOuputElements = new List<string>();
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private Object m_val;
        StringBuilder sb = new StringBuilder();

        string elementName = "object";

        /// <summary>
        /// 
        /// </summary>
        /// <param name="ouputElements">the output elements to capture</param>
        /// <param name="elementName">name of the element to be returned</param>
        public ResultsFormatterDic(IEnumerable<string> ouputElements, string elementName = "object")
        {
            this.elementName = elementName;
            m_lOuputElements = new List<string>(ouputElements);
        }
        /// <summary>
        /// Each non-null item is keyed by its PSObject Name member, with each listed member's text
        /// as the inner dictionary. Example: drives named "C" and "D" with outputs {"FreeSpace"}
        /// give {"C": {...}, "D": {...}}; two items with the same name throw on Add.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> ToCollection()
        {
            var outval = new Dictionary<string, Dictionary<string, string>>();

            if (m_val is Array || m_val is PSObject)
            {
                // A single PSObject is collected as the one item of an array.
                foreach (var k in (m_val as Array ?? new[] { m_val }))
                {
                    if (k != null)
                    {
                        var cItemProps = new Dictionary<string, string>();
                        string strValue = string.Empty;
                        strValue = Convert.ToString(((PSObject)k).Members["Name"].Value);
                        foreach (string strElement in m_lOuputElements)
                        {
                            // A member whose value is null is stored as null rather than as text.
                            cItemProps.Add(strElement, ((PSObject)k).Members[strElement].Value == null ? null : ((PSObject)k).Members[strElement].Value.ToString());
                        }
                        outval.Add(strValue, cItemProps);
                    }
                }
            }
            else
            {
                // Any other value yields an empty dictionary; its text goes only into sb, and a
                // null value throws here.
                sb.AppendLine(Indent(9) + m_val.ToString());
            }
            return outval;
        }
        public void SetValue(object val)
        {
            m_val = val;
        }
        /// <summary>
        /// Logs the value's shape, then builds one element per usable item and joins them without a
        /// root element; any other value, null included, gives an empty string.
        /// </summary>
        public string ToXml()
        {
            log.DebugFormat("ResultsFormatDict::ToXml for object with element name: {0}", elementName);
            if (m_val == null)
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
            IList<XElement> outElements = new List<XElement>();

            if (m_val is Array)
            {
                Array arrayValue = m_val as Array;
                foreach (var element in arrayValue)
                {
                    if (element != null)
                    {
                        try
                        {
                            var outElement = new XElement(elementName);

                            if (element is PSObject)
                            {
                                HandlePSObject(element as PSObject, outElement);
                            }
                            else if (element is string && m_lOuputElements.Count == 1)
                            {
                                //the element was a simple array of strings (like Drive([C,D,E,]))
                                outElement.Add(new XAttribute(m_lOuputElements.First(), element as string));
                            }
                            else
                            {
                                HandleObject(element, outElement);
                            }

                            // Array items that got no attributes are dropped, while a single
                            // PSObject is always emitted, even when empty.
                            if (outElement.Attributes().Count() > 0)
                            {
                                outElements.Add(outElement);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing item is logged and skipped, and the remaining items are
                            // still processed.
                            log.Error(ex);
                        }
                    }
                }
            }
            else if (m_val is PSObject)
            {
                var outElement = new XElement(elementName);
                HandlePSObject(m_val as PSObject, outElement);
                outElements.Add(outElement);
            }

            // This local builder hides the field, so ToXml adds nothing to ToText's accumulated
            // text.
            var sb = new StringBuilder();

            foreach (var outElement in outElements)
            {
                sb.Append(outElement.ToString());
            }

            return sb.ToString();
        }
        /// <summary>
        /// Each listed member that is missing, null, or an empty string is left out, so the element
        /// carries only members that have values.
        /// </summary>
        void HandlePSObject(PSObject element, XElement outElement)
        {
            foreach (string strProperty in m_lOuputElements)
            {
                try
                {
                    if (element.Members[strProperty] == null)
                    {
                        continue;
                    }

                    var value = element.Members[strProperty].Value;
                    if ("System.String" == element.Members[strProperty].TypeNameOfValue)
                    {
                        string strValue = value.ToString();
                        if (string.IsNullOrEmpty(strValue))
                        {
                            continue;
                        }
                    }

                    if (value == null)
                    {
                        continue;
                    }

                    if (value is System.DateTime)
                    {
                        var datetime = (DateTime)value;
                        // Local times are converted to UTC, while Utc and Unspecified kinds are
                        // written as they are; a Local 17:05:09 on a machine at UTC+1 is written
                        // as 16:05:09.
                        if (datetime.Kind == DateTimeKind.Local)
                        {
                            datetime = datetime.ToUniversalTime();
                        }
                        // Fixed format such as "2014/03/07 16:05:09", in every culture.
                        outElement.Add(new XAttribute(strProperty, datetime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        outElement.Add(new XAttribute(strProperty, value.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }
        /// <summary>
        /// Works like HandlePSObject but reads properties by reflection through GetPropValue; a
        /// null or empty string adds no attribute, and a DateTime is written in UTC in the same
        /// fixed format.
        /// </summary>
        void HandleObject(object element, XElement outElement)
        {
            foreach (string strProperty in m_lOuputElements)
            {
                try
                {
                    var value = GetPropValue(element, strProperty);
                    if (value == null)
                    {
                        continue;
                    }
                    if (value is string && string.IsNullOrEmpty(value.ToString()))
                    {
                        continue;
                    }

                    if (value is System.DateTime)
                    {
                        var datetime = (DateTime)value;
                        if (datetime.Kind == DateTimeKind.Local)
                        {
                            datetime = datetime.ToUniversalTime();
                        }
                        outElement.Add(new XAttribute(strProperty, datetime.ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)));
                    }
                    else
                    {
                        outElement.Add(new XAttribute(strProperty, value.ToString()));
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }


        /// <summary>
        /// Follows a dotted path one public property at a time; "Root.Name" reads Root, then Name
        /// on that result. A missing property or a null value at any step gives null.
        /// </summary>
        public static object GetPropValue(object obj, string name)
        {
            foreach (string part in name.Split('.'))
            {
                if (obj == null) { return null; }

                Type type = obj.GetType();
                System.Reflection.PropertyInfo info = type.GetProperty(part);
                if (info == null) { return null; }

                obj = info.GetValue(obj, null);
            }
            return obj;
        }
        /// <summary>
        /// For arrays, each non-null item gives one "name: value" line per element at the given
        /// indent, then a blank line; Indent 11 and FreeSpace 10 gives "           FreeSpace: 10".
        /// PSObject items skip missing or null members, while plain objects print every element,
        /// with null printed as empty.
        /// </summary>
        public string ToText(int indent = 11)
        {
            if (m_val is Array)
            {
                foreach (var k in ((Array)m_val))
                {
                    if (k != null)
                    {
                        if (k is PSObject)
                        {
                            foreach (string strElement in m_lOuputElements)
                            {
                                PSMemberInfo member = ((PSObject)k).Members[strElement];
                                if ((member != null) && (member.Value != null))
                                {
                                    sb.AppendFormat("{0}{1}: {2}{3}", Indent(indent), strElement, member.Value, Environment.NewLine);
                                }
                            }
                        }
                        else
                        {
                            foreach (string strElement in m_lOuputElements)
                            {
                                sb.AppendFormat("{0}{1}: {2}{3}", Indent(indent), strElement, GetPropValue(k, strElement), Environment.NewLine);
                            }
                        }
                        sb.AppendLine();
                    }
                }
            }
            else
            {
                // A non-array value ignores indent and always uses nine spaces; the text is added
                // to the same builder as earlier calls.
                sb.AppendLine(Indent(9) + m_val.ToString());
            }
            return sb.ToString();
        }
        public static string Indent(int count)
        {
            return "".PadLeft(count);
        }

    }
}
