/*
 * Holds a performance template set's XML as a typed value. The raw string backs ToString and the
 * string conversion, and a parsed XDocument serves Name.
 */
using System.Xml.Linq;

namespace PolicyExecutor
{
    public struct WindowsPerformanceTemplate
    {
        private string _RuleSet;
        private XDocument _XDocRuleSet;

        /// <summary>
        /// XDocument.Parse runs eagerly, so invalid XML or a null string throws from this
        /// constructor and from Parse and the explicit cast, which both call it.
        /// </summary>
        public WindowsPerformanceTemplate(string str)
        {
            _RuleSet = str;
            _XDocRuleSet = XDocument.Parse(str);
        }

        /// <summary>
        /// Reads the root's Name child element and throws NullReferenceException when it is absent.
        /// </summary>
        public string Name()
        {
            return _XDocRuleSet.Root.Element("Name").Value;
        }

        public static WindowsPerformanceTemplate Parse(string str)
        {
            return new WindowsPerformanceTemplate(str);
        }

        public static bool TryParse(string value, out WindowsPerformanceTemplate result)
        {
            result = new WindowsPerformanceTemplate(value);
            return true;
        }

        public static explicit operator WindowsPerformanceTemplate(string s)
        {
            return new WindowsPerformanceTemplate(s);
        }

        public static implicit operator string(WindowsPerformanceTemplate p)
        {
            return p.WindowsPerformanceTemplateValue;
        }

        public string WindowsPerformanceTemplateValue
        {
            get { return _RuleSet; }
            set { _RuleSet = value; }
        }

        public override string ToString()
        {
            return WindowsPerformanceTemplateValue;
        }
    }
}
