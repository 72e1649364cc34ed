/*
 * Reads and rewrites policy XML in two ways: it finds out whether any script a policy references
 * asks for impersonation, and it copies caller-supplied start parameters into the policy's
 * workflow variables. SetStartParameters first checks the supplied list against the parameter list
 * stored as an XML string in the policy's Object/@Data attribute, using verifyStartParameters.
 * Only then does it walk the PolicySequence variables, matching them by name.
 * GetStartParamsFromPolicy and BuildStartParamXmlFromDetails convert between that stored list and
 * ParamDetails objects, in the <xml><Parameters><Parameter/></Parameters></xml> shape the
 * start-parameter methods read. The static XNamespace fields are shared by every element lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Xsl;

using PolicyExecutionEngine.PolicyExecutor;
using PolicyExecutionEngine.PolicyExecutor.Script;
using log4net;




namespace PolicyExecutor
{
    public static class PolicyHelper
    {
        private static readonly ILog log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ns qualifies the workflow elements Activity, Variable, Variable.Default and Literal; p
        /// qualifies engine types such as PolicySequence and Password.
        /// </summary>
        private static XNamespace ns = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
        private static XNamespace p = "clr-namespace:PolicyExecutor;assembly=PolicyExecutionEngine";
        private static XNamespace s = "clr-namespace:System;assembly=mscorlib";

        /// <summary>
        /// The whole parsed document goes to the recursive search with the flag starting false. The
        /// result is true as soon as one referenced script reports Impersonate as "true".
        /// </summary>
        public static bool PolicyRequiresElevation(string strAmpFile)
        {
            var el = XDocument.Parse(strAmpFile);

            var bRunAsOtherUser = false;
            return isPolicyAttributeTrue(el.Elements(), "Impersonate", ref bRunAsOtherUser);
        }

        /// <summary>
        /// A depth-first walk that inspects only elements with no child elements. The recursive
        /// call's return value is dropped, so the answer travels in the ref flag. Once the flag is
        /// true, later Moniker leaves are no longer looked up.
        /// </summary>
        private static bool isPolicyAttributeTrue(IEnumerable<XElement> xElements, String strAttributeName, ref bool bRunAsAdmin)
        {
            foreach (var xe in xElements)
            {
                if (xe.HasElements)
                {
                    isPolicyAttributeTrue(xe.Elements(), strAttributeName, ref bRunAsAdmin);
                }
                else
                {
                    if (xe.HasAttributes)
                    {
                        // The Moniker attribute name is matched case-insensitively, but TypeName
                        // below is matched case-sensitively. If a Moniker leaf has no TypeName
                        // attribute, First throws InvalidOperationException.
                        if (xe.Attributes().Any(p => string.Compare(p.Name.LocalName, "Moniker", true) == 0)
                            && !bRunAsAdmin)
                        {
                            var scriptName = xe.Attributes().Where(p => string.Compare(p.Name.LocalName, "TypeName") == 0).First().Value;
                            bRunAsAdmin = getImpersonateValue(scriptName);
                        }
                    }
                }
            }
            return bRunAsAdmin;
        }

        /// <summary>
        /// Asks ScriptReader for the script's attributes and uses the first one whose name is
        /// exactly "Impersonate". Only the exact string "true" counts, so "True" gives false, and a
        /// script without that attribute also gives false.
        /// </summary>
        private static bool getImpersonateValue(string strScriptName)
        {
            var attributeList = ScriptReader.getScriptAttributes(strScriptName);

            foreach (var a in attributeList)
            {
                if (string.Compare("Impersonate", a.Name.ToString()) == 0)
                {
                    var value = a.Value.ToString() == "true" ? true : false;
                    return value;
                }
            }
            return false; // default value
        }

        /// <summary>
        /// A null docStartParams means there is nothing to override. Passing true to
        /// verifyStartParameters tolerates supplied names the policy lacks, but every policy
        /// parameter must still be supplied. When verification returns false, the document is left
        /// unchanged.
        /// </summary>
        public static void SetStartParameters(XDocument docStartParams, XDocument doc)
        {
            try
            {
                if (docStartParams == null)
                    return;

                if (verifyStartParameters(docStartParams, doc, true))
                {
                    //set the start parameters
                    foreach (XElement xeParam in docStartParams.Root.Element("Parameters").Elements("Parameter"))
                    {
                        // This lookup is repeated for every supplied parameter. A missing Activity
                        // element throws NullReferenceException, which the catch below rewraps.
                        var xeSeq = doc.Root.Element(ns + "Activity").Element(p + "PolicySequence");
                        if (xeSeq != null)
                        {
                            var xeVars = xeSeq.Element(p + "PolicySequence.Variables");
                            if (xeVars != null)
                            {
                                foreach (var xeVariable in xeVars.Elements(ns + "Variable"))
                                {
                                    // Names are compared ordinally and case-sensitively. A
                                    // supplied parameter with no matching variable changes
                                    // nothing.
                                    if (xeVariable.Attribute("Name").Value.ToString().Equals(xeParam.Attribute("ParameterName").Value.ToString()))
                                    {
                                        // this is for older policy format
                                        if (xeVariable.Attribute("Default") != null)
                                        {
                                            xeVariable.Attribute("Default").Value = xeParam.Attribute("Value").Value;
                                        }
                                        else
                                        {
                                            // Newer policies nest the default as
                                            // Variable.Default/Literal instead of a Default
                                            // attribute.
                                            var varDefault = xeVariable.Element(ns + "Variable.Default");
                                            if (varDefault != null)
                                            {
                                                var varLiteral = varDefault.Element(ns + "Literal");
                                                if (varLiteral != null)
                                                {
                                                    // Password start param
                                                    var passwordElem = varLiteral.Element(p + "Password");
                                                    // A Literal holding a Password element gets the new
                                                    // value in its PasswordValue attribute. Any other
                                                    // Literal is handled by its TypeArguments type.
                                                    if (passwordElem != null && passwordElem.Attribute("PasswordValue") != null)
                                                    {
                                                        passwordElem.Attribute("PasswordValue").Value = xeParam.Attribute("Value").Value;
                                                    }
                                                    // advanced property types
                                                    else
                                                    {
                                                        SetAdvancedParameter(xeParam, varLiteral);
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in the try is reported as this exception, including the
                // StartParametersInvalidException from verifyStartParameters, whose message is
                // appended.
                throw new PolicyExecutorExceptions.StartParametersInvalidException("The start parameters are not formatted correctly, they are case sensitive and must be wrapped in <xml></xml>: " + ex.Message);
            }

        }

        /// <summary>
        /// Sets a typed Literal's value from the supplied parameter's Value attribute. The
        /// TypeArguments attribute name is matched case-insensitively. Errors are logged and
        /// swallowed, so SetStartParameters continues with the next parameter.
        /// </summary>
        private static void SetAdvancedParameter(XElement elem, XElement elemLiteral)
        {
            try
            {
                var advProp = elemLiteral.Attributes()
                                            .Where(a => a.Name.LocalName.Equals("TypeArguments", StringComparison.OrdinalIgnoreCase))
                                                .FirstOrDefault();
                if (advProp != null)
                {
                    // The type is the text after the last colon, so "x:DateTime" gives "DateTime";
                    // a value with no colon is used whole.
                    var paramType = advProp.Value.Split(':').LastOrDefault();
                    var newValue = elem.Attribute("Value").Value;

                    log.DebugFormat("ParameterType is: {0}. New value is: {1}.", paramType, newValue);

                    // Each template type keeps its value on a same-named child element, in an
                    // attribute named after the type plus "Value". If that child is missing, the
                    // NullReferenceException is logged below. Types not listed here are left
                    // unchanged.
                    if (paramType.Equals("WindowsAuditTemplate", StringComparison.OrdinalIgnoreCase))
                    {
                        var template = elemLiteral.Element(p + "WindowsAuditTemplate");
                        template.Attribute("WindowsAuditTemplateValue").Value = newValue;
                    }
                    else if (paramType.Equals("WindowsPerformanceTemplate", StringComparison.OrdinalIgnoreCase))
                    {
                        var template = elemLiteral.Element(p + "WindowsPerformanceTemplate");
                        template.Attribute("WindowsPerformanceTemplateValue").Value = newValue;
                    }
                    else if (paramType.Equals("WindowsServiceCompliance", StringComparison.OrdinalIgnoreCase))
                    {
                        var template = elemLiteral.Element(p + "WindowsServiceCompliance");
                        template.Attribute("WindowsServiceComplianceValue").Value = newValue;
                    }
                    else if (paramType.Equals("WindowsApplicationCompliance", StringComparison.OrdinalIgnoreCase))
                    {
                        var template = elemLiteral.Element(p + "WindowsApplicationCompliance");
                        template.Attribute("WindowsApplicationComplianceValue").Value = newValue;
                    }
                    else if (paramType.Equals("DateTime", StringComparison.OrdinalIgnoreCase))
                    {
                        // A DateTime literal keeps its value directly on the Literal's own Value
                        // attribute.
                        elemLiteral.Attribute("Value").Value = newValue;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// verify start parameters in the start parameter doc match those in the doc
        /// </summary>
        /// <param name="docStartParams"></param>
        /// <param name="doc"></param>
        /// <param name="ignoreMissingStartParameters">This will allow parameters not in the policy to be saved in the policy, a future policy update may use them</param>
        /// <returns></returns>
        private static bool verifyStartParameters(XDocument docStartParams, XDocument doc, bool ignoreMissingStartParameters)
        {
            // The policy's declared parameters are an XML string inside the Data attribute of the
            // root's Object element, so that string is parsed as a separate document. A false
            // result means there is nothing to apply. An exception means the supplied and declared
            // lists disagree.
            try
            {
                if (docStartParams.Root.Element("Parameters") == null)
                    return false;

                var xeObj = doc.Root.Element("Object");
                string objectData = xeObj.Attribute("Data").Value;

                if (String.IsNullOrEmpty(objectData))
                    return false;

                var docStartParameters = XDocument.Parse(objectData);

                if (docStartParameters.Root.Element("Parameters") == null)
                    throw new PolicyExecutorExceptions.StartParametersInvalidException("The policy does not handle start parameters and parameters have been supplied");

                //test if the passed in start parameters match those in the policy
                // are all of the passed start parameters in the policy
                bool found = true;
                // Supplied names are checked against declared names. For example, if the policy
                // declares A and B and the caller supplies A and C, C passes here because
                // SetStartParameters always tolerates unknown names, but B fails the second loop.
                foreach (XElement xeParam in docStartParams.Root.Element("Parameters").Elements("Parameter"))
                {
                    found = false;
                    foreach (XElement xeActual in docStartParameters.Root.Element("Parameters").Elements("Parameter"))
                    {
                        if (xeActual.Attribute("ParameterName").Value.ToString().Equals(xeParam.Attribute("ParameterName").Value.ToString()))
                            found = true;
                    }
                    if(!found && !ignoreMissingStartParameters)
                        throw new PolicyExecutorExceptions.StartParametersInvalidException("The override parameters contain a parameter that is not in the policy");
                }
                // are all of the policy parameters passed
                foreach (XElement xeParam in docStartParameters.Root.Element("Parameters").Elements("Parameter"))
                {
                    found = false;
                    foreach (XElement xeActual in docStartParams.Root.Element("Parameters").Elements("Parameter"))
                    {
                        if (xeParam.Attribute("ParameterName").Value.ToString().Equals(xeActual.Attribute("ParameterName").Value.ToString()))
                            found = true;
                    }
                    if(!found)
                        throw new PolicyExecutorExceptions.StartParametersInvalidException("The policy has a parameter that was not supplied.");

                }

                return true;
            }
            catch (Exception)
            {
                // Any failure in the checks, including the more specific exceptions thrown above,
                // leaves this method as an exception with this message.
                throw new PolicyExecutorExceptions.StartParametersInvalidException("The start parameters are not formatted correctly, they are case sensitive and must be wrapped in <xml></xml>.");
            }
        }

        /// <summary>
        /// Returns one ParamDetails per declared Parameter, in document order. The list is empty
        /// when Data is empty or has no Parameters element. Nothing is caught here.
        /// </summary>
        public static List<ParamDetails> GetStartParamsFromPolicy(XDocument doc)
        {
            var paramDetails = new List<ParamDetails>();
            var xeObj = doc.Root.Element("Object");
            string objectData = xeObj.Attribute("Data").Value;

            if (String.IsNullOrEmpty(objectData))
                return paramDetails;

            var parameters = XDocument.Parse(objectData);
            if (parameters.Root.Element("Parameters") != null)
            {
                foreach (XElement xeParam in parameters.Root.Element("Parameters").Elements("Parameter"))
                {
                    // A Parameter missing any of these three attributes throws
                    // NullReferenceException.
                    string paraName = xeParam.Attribute("ParameterName").Value.ToString();
                    string type = xeParam.Attribute("ParameterType").Value.ToString();
                    string value = xeParam.Attribute("Value").Value.ToString();

                    var pDetails = new ParamDetails
                    {
                        Name = paraName,
                        Type = type,
                        Value = value
                    };

                    paramDetails.Add(pDetails);
                }
            }

            return paramDetails;
        }

        /// <summary>
        /// With an empty list the result is a bare &lt;xml/&gt; root with no Parameters element,
        /// which verifyStartParameters reports as false, so SetStartParameters applies nothing. A
        /// null Name, Type or Value makes the XAttribute constructor throw ArgumentNullException.
        /// </summary>
        public static XDocument BuildStartParamXmlFromDetails(List<ParamDetails> paramDetails)
        {
            var xdoc = XDocument.Parse("<xml></xml>");
            if (paramDetails.Count > 0)
            {
                var paras = new XElement("Parameters");
                foreach (ParamDetails detail in paramDetails)
                {
                    var xe = new XElement("Parameter");
                    xe.Add(new XAttribute("ParameterName", detail.Name));
                    xe.Add(new XAttribute("ParameterType", detail.Type));
                    xe.Add(new XAttribute("Value", detail.Value));
                    paras.Add(xe);

                }
                xdoc.Root.Add(paras);
            }

            return xdoc;

        }


    }
}
