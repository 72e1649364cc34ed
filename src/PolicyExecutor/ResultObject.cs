using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PolicyExecutor
{
    /// <summary>
    /// The result of one executed step: the script object that ran, whether its errors are
    /// ignored, the text the results handler made of it and its XML.
    /// </summary>
    public class ResultObject
    {
        public ResultObject(ScriptObject so) : this(so, false, null)
        {
        }

        public ResultObject(ScriptObject so, bool ignoreErrors, string resultText)
        {
            ScriptObj = so;
            IgnoreErrors = ignoreErrors;
            ResultText = resultText;
        }

        public ScriptObject ScriptObj { get; set; }
        public bool IgnoreErrors { get; set; }
        public string ResultText { get; set; }

        /// <summary>
        /// &lt;task name="TypeName" ...&gt;&lt;outputArgs&gt; and each output argument's formatted
        /// XML, as the results cache reads it (task[@name]/outputArgs/...).
        /// </summary>
        public string Xml
        {
            get
            {
                var task = new XElement("task", new XAttribute("name", ScriptObj.TypeName ?? string.Empty));
                if (ScriptObj.ServerTaskAttributes != null)
                    foreach (var attribute in ScriptObj.ServerTaskAttributes)
                        task.SetAttributeValue(attribute.Key, attribute.Value);
                string outputs = string.Empty;
                // An output the step did not set (its formatter has no value to write) is left out.
                foreach (ScriptArgument sa in ScriptObj.Arguments)
                    if (sa.GetFormatter() != null && sa.Result != null && (string.Compare("Out", sa.Direction, true) == 0 || string.Compare("InOut", sa.Direction, true) == 0))
                        outputs += sa.GetFormatter().ToXml();
                task.Add(XElement.Parse("<outputArgs>" + outputs + "</outputArgs>"));
                return task.ToString(SaveOptions.DisableFormatting);
            }
        }

        public override string ToString()
        {
            return ScriptObj == null ? "ResultObject" : ScriptObj.TypeName;
        }
    }

    /// <summary>The results of a policy run, in the order the steps ran.</summary>
    public class ResultsCollection : List<ResultObject>
    {
    }
}
