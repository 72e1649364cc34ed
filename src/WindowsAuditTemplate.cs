/*
 * Wraps an audit rule set's XML text so it can travel as a typed value. The text is parsed once
 * into an XDocument in the constructor, and Name reads from that document.
 */
using System.Xml.Linq;

namespace PolicyExecutor
{
    public struct WindowsAuditTemplate
    {
        private string _RuleSet;

        private XDocument _XDocRuleSet;

        /// <summary>
        /// Parsing happens immediately, so malformed XML throws XmlException here rather than
        /// later.
        /// </summary>
        public WindowsAuditTemplate(string str)
        {
            _RuleSet = str;
            _XDocRuleSet = XDocument.Parse(str);
        }

        /// <summary>
        /// Returns the text of the root's Name child; a root without one throws
        /// NullReferenceException.
        /// </summary>
        public string Name()
        {
            return _XDocRuleSet.Root.Element("Name").Value;
        }

        public static WindowsAuditTemplate Parse(string str)
        {
            return new WindowsAuditTemplate(str);
        }

        public static bool TryParse(string value, out WindowsAuditTemplate result)
        {
            result = new WindowsAuditTemplate(value);
            return true;
        }

        public static explicit operator WindowsAuditTemplate(string s)
        {
            return new WindowsAuditTemplate(s);
        }

        public static implicit operator string(WindowsAuditTemplate p)
        {
            return p.WindowsAuditTemplateValue;
        }

        public string WindowsAuditTemplateValue
        {
            get { return _RuleSet; }
            set { _RuleSet = value; }
        }

        public override string ToString()
        {
            return WindowsAuditTemplateValue;
        }
    }
}
