/*
 * Gathers ResultObject entries from executed scripts and renders them. It can produce concatenated
 * text, a per-script Success/Failed summary, a failure count, a script status flag, an XML
 * document, or HTML through an XSLT transform. Add stores the entries, and every other method
 * iterates that same collection. ToText and ToHtml both append to the instance StringBuilder and
 * never clear it, so content from earlier calls is still in it on later calls.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.IO;
using log4net;

namespace PolicyExecutor
{
    public class PolicyResults
    {
        private static readonly ILog log =
             LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ResultsCollection results = new ResultsCollection();
        private StringBuilder sb = new StringBuilder();

        /// <summary>
        /// The "Unknown" fallback only affects the log line; the result is stored either way.
        /// </summary>
        public void Add(ResultObject ro)
        {
            string scriptName = "Unknown";
            // Make sure the DisplayName property is not null before referencing it.
            if (ro.ScriptObj != null && !String.IsNullOrEmpty(ro.ScriptObj.DisplayName))
            {
                scriptName = ro.ScriptObj.DisplayName;
            }

            log.Info(String.Format("PolicyResults Add: {0} ({1})", ro.ToString(), scriptName));
            results.Add(ro);
        }


        /// <summary>
        /// Result texts are joined with no separator.
        /// </summary>
        public string ToText()
        {
            log.Info("ToText");
            foreach (ResultObject ro in this.results)
            {
                this.sb.Append(ro.ResultText);
            }

            return this.sb.ToString();
        }

        /// <summary>
        /// This local StringBuilder hides the field, so this method shares no state with ToText or
        /// ToHtml. Only results with a "Result" argument produce a line. A null value counts as
        /// "1", which means Failed; for example, 0 gives "Success".
        /// </summary>
        public string ToTextDetailed()
        {
            var sb = new StringBuilder();

            foreach (ResultObject ro in this.results)
            {
                if (ro.ScriptObj.Arguments.Exists(x => x.Name == "Result"))
                {
                    object obj = ro.ScriptObj.Arguments.Where(arg => arg.Name == "Result").First().Result;

                    if (obj == null)
                        obj = "1";

                    sb.AppendFormat("{2} - {0} = {1}\r\n", ro.ScriptObj.DisplayName, obj.ToString() == "1" ? "Failed" : "Success", DateTime.Now.ToLocalTime());
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// This function gets the number of failures
        /// </summary>
        /// <returns>The number of errors in the results</returns>
        public int GetErrorCount()
        {
            // A result counts as an error when its "Result" argument is "1" or null and
            // IgnoreErrors is false. For example, with Result values 1, null and 0, where the
            // second result ignores errors, the count is 1.
            int count = 0;

            foreach (ResultObject ro in this.results)
            {
                if (ro.ScriptObj.Arguments.Exists(x => x.Name == "Result"))
                {
                    object obj = ro.ScriptObj.Arguments.Where(arg => arg.Name == "Result").First().Result;

                    if (obj == null)
                        obj = "1";

                    count += (ro.IgnoreErrors == false && obj.ToString() == "1" ? 1 : 0);
                }
            }

            return count;
        }

        /// <summary>
        /// Only the first result that has a "ScriptStatus" argument decides the answer. A null
        /// value there counts as 0, unlike a null Result.
        /// </summary>
        public int GetScriptStatus()
        {
            foreach (ResultObject ro in results)
            {
                if (ro.ScriptObj.Arguments.Exists(x => x.Name == "ScriptStatus"))
                {
                    object obj = ro.ScriptObj.Arguments.Where(arg => arg.Name == "ScriptStatus").First().Result;

                    if (obj == null)
                        obj = "0";

                    return obj.ToString() == "1" ? 1 : 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Wraps the concatenated Xml fragments in a fixed root with a literal policy name before
        /// transforming. Malformed fragments make the transform throw.
        /// </summary>
        public string ToHtml()
        {
            log.Info("ToHtml");
            foreach (ResultObject ro in this.results)
            {
                this.sb.Append(ro.Xml);
            }

            string tempXml = "<xml><policy name='Test Policy'>" + this.sb.ToString() + "</policy></xml>";
            string strHtml = this.TransformXml(tempXml);
            return strHtml;
        }

        /// <summary>
        /// The invariant culture is set on the calling thread and stays set after this method
        /// returns.
        /// </summary>
        public string ToXml(string policyName)
        {
            log.InfoFormat("ToXml for policy named: {0}", policyName);

            // Ensure XML doubles are output as expected, not in a culture-specific format:
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            if(results == null)
            {
                log.Warn("ToXml results is null.");
            }

            XAttribute[] aPolicy = {
                new XAttribute("name",String.IsNullOrEmpty(policyName) ? "unknown" : policyName)
            };
            XElement xePolicies = new XElement("policy", aPolicy);

            foreach (ResultObject ro in results)
            {
                try
                {
                    var scriptName = "Unknown";
                    if (ro.ScriptObj != null && ro.ScriptObj.DisplayName != null)
                    {
                        scriptName = ro.ScriptObj.DisplayName;
                    }

                    log.Debug(String.Format("ToXml for results object: {0} ({1}).", ro.ToString(), scriptName));
                    // A fragment that fails to parse is logged and left out, so the output can
                    // hold fewer results than were added.
                    xePolicies.Add(XElement.Parse(ro.Xml));
                }
                catch (Exception ex)
                {
                    // Include enough detail to diagnose the error without
                    // executing the policy under a debugger:
                    log.Error("Failed to call ToXml for results object.", ex);
                }
            }

            // The output is unindented; an empty policy name appears as "unknown".
            return xePolicies.ToString(SaveOptions.DisableFormatting);
        }


        /// <summary>
        /// Compiles the XSLT from XsltRepository with document() and embedded script enabled, then
        /// writes the transformed output into sbResultDocument through a StringWriter. Errors are
        /// logged and rethrown.
        /// </summary>
        private string TransformXml(string strXml)
        {
            TextReader textReaderXsl;
            StringBuilder sbResultDocument = new StringBuilder();
            string strHtmlDirectory = string.Empty;

            try
            {
                string strXslt = XsltRepository.GetServicesXslt();

                //create the compiledTransform object
                var myXslTransform = new XslCompiledTransform();

                textReaderXsl = new StringReader(strXslt);

                XsltSettings settings = new XsltSettings();
                settings.EnableDocumentFunction = true;
                settings.EnableScript = true;

                myXslTransform.Load(new XPathDocument(textReaderXsl), settings, null);

                XmlWriterSettings writerSettings = new XmlWriterSettings();
                writerSettings.Indent = true;
                writerSettings.IndentChars = "\t";
                writerSettings.ConformanceLevel = ConformanceLevel.Document;
                writerSettings.CheckCharacters = false;

                TextWriter resultDocWriter = new StringWriter(sbResultDocument);
                // The same reader variable is reused for the input XML once the stylesheet is
                // loaded.
                textReaderXsl = new StringReader(strXml);
                myXslTransform.Transform(new XPathDocument(textReaderXsl), null, resultDocWriter);
            }
            catch (Exception ex)
            {
                log.Error("TransformXml", ex);
                throw ex;
            }

            return sbResultDocument.ToString();
        }


    }
}
