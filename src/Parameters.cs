using System.Xml;

// This class is designed to ease the way policies are able to pass parameters to a running script
// Call SetStartObjectParms with the policy XML (or SetParameters with a policy GUID and parameter XML)
// and then use the Value function to retrieve values

namespace PolicyExecutor
{
    /// <summary>
    /// Values are keyed by policy GUID followed by the parameter name; for example, GUID "abc" and
    /// name "Port" give the key "abcPort".
    /// </summary>
    public class Parameters
    {
        private const string MODULE = "Parameters";

        private System.Collections.Generic.Dictionary<string, string> dicParms;
        private XmlNamespaceManager xmlN;

        public string PolicyGUID { get; set; }

        public Parameters()
        {
            dicParms = new System.Collections.Generic.Dictionary<string, string>();
        }

        public Parameters(string strPolicyGUID, string strParameters)
        {
            dicParms = new System.Collections.Generic.Dictionary<string, string>();
            SetParameters(strPolicyGUID, strParameters);
        }
        public bool ContainsParameter(string strName)
        {
            // If PolicyGUID is null, the name alone is the key, which matches entries added by the
            // single-argument SetParameters.
            return dicParms.ContainsKey(PolicyGUID + strName);
        }

        // returns the value of a given parameter
        public string Value(string strName)
        {
            if (dicParms.ContainsKey(PolicyGUID + strName))
            {
                return dicParms[PolicyGUID + strName];
            }
            // A missing parameter gives an empty string rather than an exception, so callers
            // cannot tell it apart from one set to empty.
            return string.Empty;
        }

        // Converts XML to useable values
        public void SetParameters(string strXmlParameters)
        {
            // load the XML
            if (string.IsNullOrEmpty(strXmlParameters))
            {
                return;
            }

            try
            {
                XmlDocument xmlParms = new XmlDocument();
                // With no resolver, external DTDs and entities are never fetched while parsing.
                xmlParms.XmlResolver = null;
                xmlParms.Load(new System.IO.StringReader(strXmlParameters));
                XmlNode parms = xmlParms.DocumentElement;

                // add all parms to dictionary
                XmlNodeList nodes = parms.SelectNodes("descendant::Parameter");

                foreach (XmlNode node in nodes)
                {
                    // The first occurrence of a name wins, and later duplicates are ignored in
                    // this overload.
                    if (node.Attributes.GetNamedItem("ParameterName") != null && !dicParms.ContainsKey(node.Attributes.GetNamedItem("ParameterName").Value))
                    {
                        if (node.Attributes.GetNamedItem("Value") != null)
                        {
                            // Keys here carry no GUID prefix, so Value finds them only while
                            // PolicyGUID is null.
                            dicParms.Add(node.Attributes.GetNamedItem("ParameterName").Value, node.Attributes.GetNamedItem("Value").Value);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                //better not to write this error as it tends to scare users
            }
        }

        // Overloaded function
        // Save the policy GUID with the parameter name so that there is no confusion over control parameters for policies
        public void SetParameters(string strPolicyGUID, string strXmlParameters)
        {
            // load the XML
            if (string.IsNullOrEmpty(strXmlParameters) || string.IsNullOrEmpty(strPolicyGUID))
            {
                return;
            }
            // The GUID is stored before parsing, so it stays set even if the XML then fails to
            // load.
            PolicyGUID = strPolicyGUID;
            try
            {
                XmlDocument xmlParms = new XmlDocument();
                xmlParms.XmlResolver = null;
                xmlParms.Load(new System.IO.StringReader(strXmlParameters));
                XmlNode parms = xmlParms.DocumentElement;

                // add all parms to dictionary
                XmlNodeList nodes = parms.SelectNodes("descendant::Parameter");

                foreach (XmlNode node in nodes)
                {
                    if (node.Attributes.GetNamedItem("ParameterName") != null)
                    {
                        if (!dicParms.ContainsKey(PolicyGUID + node.Attributes.GetNamedItem("ParameterName").Value))
                        {
                            if (node.Attributes.GetNamedItem("Value") != null)
                            {
                                dicParms.Add(PolicyGUID + node.Attributes.GetNamedItem("ParameterName").Value, node.Attributes.GetNamedItem("Value").Value);
                            }
                        }
                        else if (node.Attributes.GetNamedItem("Value") != null)
                        {
                            // The old entry is removed first because Dictionary.Add throws on an
                            // existing key.
                            dicParms.Remove (PolicyGUID + node.Attributes.GetNamedItem("ParameterName").Value);
							dicParms.Add (PolicyGUID + node.Attributes.GetNamedItem("ParameterName").Value, node.Attributes.GetNamedItem("Value").Value);
				        }
                    }
                }
            }
            catch (System.Exception)
            {
                //better not to write this error as it tends to scare users
            }
        }


        /// <summary>
        /// Start the parms based on AMP File - used in the policy cs files
        /// </summary>
        /// <param name="strAmpFileXml"></param>
        public void SetStartObjectParms(string strAmpFileXml)
        {
            // load the XML
            XmlDocument xmlPolicy = new XmlDocument();
            xmlPolicy.XmlResolver = null;
            // No try block here, so malformed XML, a missing ID attribute or an element without
            // children throws to the caller.
            xmlPolicy.Load(new System.IO.StringReader(strAmpFileXml));
            // The namespaces are registered on xmlN for XPath queries but are not used inside this
            // method.
            xmlN = new XmlNamespaceManager(xmlPolicy.NameTable);
            xmlN.AddNamespace("dc", "clr-namespace:DesignerHost.ControlFlow;assembly=AutomationManager");
            xmlN.AddNamespace("dS", "clr-namespace:PolicyExecutor;assembly=AutomationManager");
            xmlN.AddNamespace("dc1", "clr-namespace:DesignerHost.ControlFlow;assembly=AutomationManager");
            xmlN.AddNamespace("de", "clr-namespace:DesignerHost.Extensions;assembly=AutomationManager");
            xmlN.AddNamespace("p", "clr-namespace:PolicyExecutor;assembly=PolicyExecutionEngine");

            XmlNode policyDoc = xmlPolicy.DocumentElement;
            XmlAttributeCollection policyDocAttributes = policyDoc.Attributes;
            // The root's ID attribute is the policy GUID that prefixes every key.
            string strPolicyGuid = policyDocAttributes.GetNamedItem("ID").Value;
            XmlAttributeCollection policyDocFisrtChildAttributes = policyDoc.FirstChild.Attributes;
            // Parameters are read from the Data attribute of the root's first child; if it is
            // absent, no parameters are loaded.
            if (policyDocFisrtChildAttributes.GetNamedItem("Data") != null)
            {
                SetParameters(strPolicyGuid, policyDocFisrtChildAttributes.GetNamedItem("Data").Value);
            }            
        }
    }
}
