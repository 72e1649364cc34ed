/*
 * Turns conditional nodes of a workflow XML document into trees of ScriptElement objects. An
 * IfElseObject or IfObj is first built around the raw node, its attributes and a namespace
 * manager. Calling Read() then walks the branch markup and classifies each activity node with the
 * Policy.is* tests. Nested conditionals, loops and script objects are read recursively. Read()
 * returns a new instance of the same class holding the script text, the filled-in arguments and
 * the child lists. The XML-wrapping instance only parses, and the returned instance is the one
 * whose IfObjects and ElseObjects are filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace PolicyExecutor
{
    /// <summary>
    /// Models an if/else block with a separate list for each branch. The public constructor wraps
    /// XML for parsing, and the private one builds the parsed result.
    /// </summary>
    public class IfElseObject : ScriptElement
    {
        /// <summary>
        /// Children parsed from the if branch, in document order; empty on an instance that did not
        /// come out of Read().
        /// </summary>
        private List<ScriptElement> m_ifObjs = new List<ScriptElement>();

        /// <summary>
        /// Children parsed from the else branch, in document order; empty on an instance that did
        /// not come out of Read().
        /// </summary>
        private List<ScriptElement> m_elseObjs = new List<ScriptElement>();

        /// <summary>
        /// Value of the node's Type attribute, set only by the private constructor.
        /// </summary>
        private string m_strType;



        /// <summary>
        /// XML state for Read(). These three are set only by the public constructor and stay null
        /// on a result instance, so Read() must be called on the XML-wrapping instance.
        /// </summary>
        private XmlNode m_node;
        private XmlAttributeCollection m_attrs;
        private XmlNamespaceManager m_xmlN;
        public Parameters PolicyParameters { get; set; }
        /// <summary>
        /// Keeps the node, its attributes and the namespace manager for a later Read(). The manager
        /// must map the p prefix used by the XPath queries.
        /// </summary>
        public IfElseObject(XmlNamespaceManager xmlN, XmlNode ifElseNode, XmlAttributeCollection ifElseAttrs, Parameters parms)
            : base(ifElseNode, parms)
        {
            m_xmlN = xmlN;
            m_node = ifElseNode;
            m_attrs = ifElseAttrs;

            PolicyParameters = parms;
        }

        /// <summary>
        /// Builds the parsed result. The lists passed in become the branch lists, and the
        /// impersonation flag comes from the instance that did the parsing.
        /// </summary>
        private IfElseObject(string strName, string strScript, List<ScriptArgument> scriptArgs, Parameters parms, string strType, List<ScriptElement> ifObj, List<ScriptElement> elseObj, bool bImpersonate)
            : base(strName, strScript, scriptArgs, parms)
		{
            m_ifObjs = ifObj;
            m_elseObjs = elseObj;
            m_strType = strType;
            PolicyParameters = parms;
            Impersonate = bImpersonate;
		}



        public List<ScriptElement> ElseObjects
		{
            get { return m_elseObjs; }
		}

        public List<ScriptElement> IfObjects
        {
            get { return this.m_ifObjs; }
        }

        /// <summary>
        ///  read from XML, in here just return the XML node for variable, argument and etc
        ///  which needs to be output to the script file.
        /// </summary>
        public ScriptElement Read()
		{
            // DisplayName and Type must both be present, because GetNamedItem returns null for a
            // missing attribute and reading Value then throws.
            string strDisplayName = m_attrs.GetNamedItem("DisplayName").Value;
            string strType        = m_attrs.GetNamedItem("Type").Value;

            // The script body is looked up by display name, so two blocks with the same
            // DisplayName get the same script.
            string strScript = ScriptReader.getScript(strDisplayName); 


            // The else branch is parsed before the if branch. If no ElseOption lies below this
            // node, node is null and the foreach below throws NullReferenceException.
            XmlNode node = m_node.SelectSingleNode("descendant::p:IfElse.ElseOption", m_xmlN);
            XmlAttributeCollection attrs = null;

            List<ScriptElement> tmpElseObj = new List<ScriptElement>();

            // Each child of the else option is searched for a SequenceActivity.Activities list,
            // and the activities in that list are read one by one.
            foreach (XmlNode ifElseNode in node)
            {
                attrs = ifElseNode.Attributes;

                XmlNode executeNode = ifElseNode.SelectSingleNode("descendant::p:SequenceActivity.Activities", m_xmlN);

                foreach (XmlNode exeNode in executeNode)
                {
                    attrs = exeNode.Attributes;
                    ScriptElement eleItem = null;

                    // The tests run in order and the first match wins, so a node matching none of
                    // them is skipped. Each parsed item passes through setImpersonate before it is
                    // added, which keeps the branch in document order.
                    if (Policy.isIfElse(attrs))
                    {
                        eleItem = new IfElseObject(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpElseObj.Add(eleItem);
                        // child work
                    }
                    else if (Policy.isIf(attrs))
                    {
                        eleItem = new IfObj(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpElseObj.Add(eleItem);
                    }
                    else if (Policy.isForeach(attrs))
                    {
                        eleItem = new ForeachObject(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpElseObj.Add(eleItem);
                    }
                    else if (Policy.isObject(attrs))
                    {
                        eleItem = new ScriptObject(exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpElseObj.Add(eleItem);
                    }

                    // now check childnode which will be string with DisplayName and "VisualBasic.Value" OR "CSharpValue"

                    foreach (XmlNode childNode in exeNode.ChildNodes)
                    {
                        // Direct children of each activity get the same classification, and their
                        // results are appended right after the parent's entry.
                        attrs = childNode.Attributes;

                        if (Policy.isIfElse(attrs))
                        {
                            eleItem = new IfElseObject(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpElseObj.Add(eleItem);
                            // child work
                        }
                        else if (Policy.isIf(attrs))
                        {
                            eleItem = new IfObj(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpElseObj.Add(eleItem);
                        }
                        else if (Policy.isForeach(attrs))
                        {
                            eleItem = new ForeachObject(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpElseObj.Add(eleItem);
                        }
                        else if (Policy.isObject(attrs))
                        {
                            eleItem = new ScriptObject(childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpElseObj.Add(eleItem);
                        }
                    }
                }
            }

            // The if branch is found by XPath, then replaced for nodes named exactly dc:IfElse.
            XmlNode ifNode = m_node.SelectSingleNode("descendant::p:IfElse.IfOption", m_xmlN);

            // if m_node IF then we need to parse pack to find Ifelse.thenPart
            if (0 == string.Compare(m_node.Name, "dc:IfElse"))
            {
                // For a dc:IfElse node, the if branch is taken to be its last child node, whatever
                // that node's name is. string.Compare is case-sensitive here, so any other
                // spelling keeps the XPath result.
                ifNode = m_node.LastChild;
            }

            List<ScriptElement> tmpIfObj = new List<ScriptElement>();


            // Read the same way as the else branch, filling tmpIfObj instead.
            foreach (XmlNode thenNode in ifNode)
            {
                attrs = thenNode.Attributes;

                XmlNode executeNode = thenNode.SelectSingleNode("descendant::p:SequenceActivity.Activities", m_xmlN);
  
                // now might have multiple execution block, each may have DisplayName atteribute

                foreach (XmlNode exeNode in executeNode)
                {
                    attrs = exeNode.Attributes;
                    ScriptElement eleItem = null;

                    if (Policy.isIfElse(attrs))
                    {
                        eleItem = new IfElseObject(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpIfObj.Add(eleItem);
                        // child work
                    }
                    else if (Policy.isIf(attrs))
                    {
                        eleItem = new IfObj(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpIfObj.Add(eleItem);
                    }
                    else if (Policy.isForeach(attrs))
                    {
                        eleItem = new ForeachObject(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpIfObj.Add(eleItem);
                    }
                    else if (Policy.isObject(attrs))
                    {
                        eleItem = new ScriptObject(exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpIfObj.Add(eleItem);
                    }

                    // now check childnode which will be string with DisplayName and "VisualBasic.Value" OR "CSharpValue"

                    foreach (XmlNode childNode in exeNode)
                    {
                        attrs = childNode.Attributes;

                        if (Policy.isIfElse(attrs))
                        {
                            eleItem = new IfElseObject(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpIfObj.Add(eleItem);
                            // child work
                        }
                        else if (Policy.isIf(attrs))
                        {
                            eleItem = new IfObj(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpIfObj.Add(eleItem);
                        }
                        else if (Policy.isForeach(attrs))
                        {
                            eleItem = new ForeachObject(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpIfObj.Add(eleItem);
                        }
                        else if (Policy.isObject(attrs))
                        {
                            eleItem = new ScriptObject(childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpIfObj.Add(eleItem);
                        }
                    }
                }
            }

            // The result is a new instance built from the two lists above, the script text and
            // arguments filled from this node's attributes. Impersonate is carried over from this
            // parsing instance.
            return new IfElseObject(strDisplayName, strScript, IfElseArgumentCollection(m_attrs, false), this.PolicyParameters, strType, tmpIfObj, tmpElseObj, Impersonate);
		}
        /// <summary>
        /// Takes the input parameters the script declares for this DisplayName and fills their
        /// Value from the node's attributes. Every declared parameter is added to the result in the
        /// order given, whether or not its name is handled below.
        /// </summary>
        private List<ScriptArgument> IfElseArgumentCollection(XmlAttributeCollection attrs, bool bValueRequired)
        {
            List<ScriptArgument> tmpArgs = ScriptReader.getInputParameters(attrs.GetNamedItem("DisplayName").Value);
            List<ScriptArgument> args = new List<ScriptArgument>();

            string strType = attrs.GetNamedItem("Type").Value;


            // When Type is exactly "string", both VariableString and ValueString must exist, since
            // their values are read here.
            if (0 == string.Compare(strType, "string"))
            {
                string strVarName = attrs.GetNamedItem("VariableString").Value;
                string strValName = attrs.GetNamedItem("ValueString").Value;
            }

            // IFVAR and IFVAL get values only when Type is "string". CONDITION is filled for any
            // Type.
            foreach (ScriptArgument argItem in tmpArgs)
            {
                switch (argItem.Name)
                {
                    case "IFVAR":
                        if (0 == string.Compare(strType, "string"))
                        {
                            string strVar = attrs.GetNamedItem("VariableString").Value;

                            // A VariableString of {x:Null} binds the argument to a linked item
                            // instead of a literal. Example: VariableString_ItemProp="Name" and
                            // VariableString_Item="item1" give LinkedPropertyName "Name", and both
                            // ForEachLinkedObject and Value become "item1".
                            if (0 == string.Compare("{x:Null}", strVar))
                            {
                                if (attrs.GetNamedItem("VariableString_ItemProp") != null)
                                    argItem.LinkedPropertyName = attrs.GetNamedItem("VariableString_ItemProp").Value;
                                // Without VariableString_Item, break leaves the switch with Value
                                // as the script declared it, though LinkedPropertyName may already
                                // be set. The argument is still added below.
                                if (attrs.GetNamedItem("VariableString_Item") == null)
                                    break;
                                argItem.ForEachLinkedObject = attrs.GetNamedItem("VariableString_Item").Value;
                                argItem.Value = attrs.GetNamedItem("VariableString_Item").Value;
                            }
                            else
                            {
                                argItem.Value = strVar;
                            }
                        }
                        break;
                    case "IFVAL":
                        if (0 == string.Compare(strType, "string"))
                        {
                            string strVal = attrs.GetNamedItem("ValueString").Value;

                            argItem.Value = strVal;
                        }
                        break;
                    // The Condition attribute must exist for every Type, because its Value is read
                    // without a null check.
                    case "CONDITION":
                        string strCondition = attrs.GetNamedItem("Condition").Value;
                        argItem.Value = strCondition;
                        break;
                }
                // Unhandled parameter names reach here unchanged.
                args.Add(argItem);
            }

            return args;
        }

        /// <summary>
        /// Compares against the full element name, case-sensitively, so a prefixed name such as
        /// p:IfElse.IfOption does not match.
        /// </summary>
        private bool isIfOption(XmlNode node)
        {
            return 0 == string.Compare("IfElse.IfOption", node.Name);
        }
        private bool isElseOption(XmlNode node)
        {
            return 0 == string.Compare("IfElse.ElseOption", node.Name);
        }
        private void addIfObject(ScriptElement ifObj)
        {
            this.m_ifObjs.Add(ifObj);
        }
        private void addElseObject(ScriptElement elseObj)
        {
            this.m_elseObjs.Add(elseObj);
		}

    } // class end

    /// <summary>
    /// Like IfElseObject but with a single branch read from IfObject.IfOption. Parsing and argument
    /// filling follow the same rules.
    /// </summary>
    public class IfObj : ScriptElement
    {
        private List<ScriptElement> m_ifObjs = new List<ScriptElement>();


        private string m_strType;

        private XmlNode m_node;
        private XmlAttributeCollection m_attrs;
        private XmlNamespaceManager m_xmlN;
        public Parameters PolicyParameters { get; set; }
        public IfObj(XmlNamespaceManager xmlN, XmlNode ifNode, XmlAttributeCollection ifAttrs, Parameters parms)
            : base(ifNode, parms)
        {
            m_xmlN = xmlN;
            m_node = ifNode;
            m_attrs = ifAttrs;

            PolicyParameters = parms;
        }


        /// <summary>
        /// Builds the parsed result, which has no else list.
        /// </summary>
        private IfObj(string strName, string strScript, List<ScriptArgument> scriptArgs, Parameters parms, string strType, List<ScriptElement> ifObj, bool bImpersonate)
            : base(strName, strScript, scriptArgs, parms)
		{
            m_ifObjs = ifObj;
            m_strType = strType;
            Impersonate = bImpersonate;
            PolicyParameters = parms;
		}




        public List<ScriptElement> IfObjects
        {
            get { return this.m_ifObjs; }
        }

        /// <summary>
        ///  read from XML, in here just return the XML node for variable, argument and etc
        ///  which needs to be output to the script file.
        /// </summary>
        public ScriptElement Read()
		{

            string strDisplayName = m_attrs.GetNamedItem("DisplayName").Value;
            string strType = m_attrs.GetNamedItem("Type").Value;

            string strScript = ScriptReader.getScript(strDisplayName);

            // If no IfObject.IfOption lies below this node, node is null and the foreach throws
            // NullReferenceException.
            XmlNode node = m_node.SelectSingleNode("descendant::p:IfObject.IfOption", m_xmlN);
            XmlAttributeCollection attrs = null;

            List<ScriptElement> tmpIfObj = new List<ScriptElement>();

            foreach (XmlNode thenNode in node)
            {
                attrs = thenNode.Attributes;

                XmlNode executeNode = thenNode.SelectSingleNode("descendant::p:SequenceActivity.Activities", m_xmlN);

                // now might have multiple execution block, each may have DisplayName atteribute

                foreach (XmlNode exeNode in executeNode)
                {
                    attrs = exeNode.Attributes;
                    ScriptElement eleItem = null;

                    // Here isIf is tested before isIfElse. The first match wins, and a node
                    // matching none of the tests is skipped.
                    if (Policy.isIf(attrs))
                    {
                        eleItem = new IfObj(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpIfObj.Add(eleItem);
                        // child work
                    }
                    else if (Policy.isIfElse(attrs))
                    {
                        eleItem = new IfElseObject(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpIfObj.Add(eleItem);
                        // child work
                    }
                    else if (Policy.isForeach(attrs))
                    {
                        eleItem = new ForeachObject(m_xmlN, exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpIfObj.Add(eleItem);
                    }
                    else if (Policy.isObject(attrs))
                    {
                        eleItem = new ScriptObject(exeNode, attrs, PolicyParameters).Read();
                        setImpersonate(eleItem);
                        tmpIfObj.Add(eleItem);
                    }

                    // now check childnode which will be string with DisplayName and "VisualBasic.Value" OR "CSharpValue"
                    foreach (XmlNode childNode in exeNode.ChildNodes)
                    {
                        attrs = childNode.Attributes;

                        // This isIf test stands apart from the chain below it, so a child that
                        // passes it is also checked against isIfElse, isForeach and isObject.
                        if (Policy.isIf(attrs))
                        {
                            eleItem = new IfObj(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpIfObj.Add(eleItem);
                        }
                        if (Policy.isIfElse(attrs))
                        {
                            eleItem = new IfElseObject(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpIfObj.Add(eleItem);
                            // child work
                        }
                        else if (Policy.isForeach(attrs))
                        {
                            eleItem = new ForeachObject(m_xmlN, childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpIfObj.Add(eleItem);
                        }
                        else if (Policy.isObject(attrs))
                        {
                            eleItem = new ScriptObject(childNode, attrs, PolicyParameters).Read();
                            setImpersonate(eleItem);
                            tmpIfObj.Add(eleItem);
                        }
                    }
                }
            }


            // Returns the parsed result with the if list, the script text and the arguments from
            // IfArgumentCollection.
            return new IfObj(strDisplayName, strScript, IfArgumentCollection(m_attrs, false), PolicyParameters, strType, tmpIfObj, Impersonate);
		}
        /// <summary>
        /// Same rules as IfElseArgumentCollection. IFVAR and IFVAL are set only when Type is
        /// "string", CONDITION is set always, and every declared parameter is returned in order.
        /// </summary>
        private List<ScriptArgument> IfArgumentCollection(XmlAttributeCollection attrs, bool bValueRequired)
        {
            List<ScriptArgument> tmpArgs = ScriptReader.getInputParameters(attrs.GetNamedItem("DisplayName").Value);
            List<ScriptArgument> args = new List<ScriptArgument>();

            string strType = attrs.GetNamedItem("Type").Value;


            if (0 == string.Compare(strType, "string"))
            {
                string strVarName = attrs.GetNamedItem("VariableString").Value;
                string strValName = attrs.GetNamedItem("ValueString").Value;
            }

            foreach (ScriptArgument argItem in tmpArgs)
            {
                switch (argItem.Name)
                {
                    case "IFVAR":
                        if (0 == string.Compare(strType, "string"))
                        {
                            string strVar = attrs.GetNamedItem("VariableString").Value;

                            if (0 == string.Compare("{x:Null}", strVar))
                            {
                                if (attrs.GetNamedItem("VariableString_ItemProp") != null)
                                    argItem.LinkedPropertyName = attrs.GetNamedItem("VariableString_ItemProp").Value;
                                if (attrs.GetNamedItem("VariableString_Item") == null)
                                    break;
                                argItem.ForEachLinkedObject = attrs.GetNamedItem("VariableString_Item").Value;
                                argItem.Value = attrs.GetNamedItem("VariableString_Item").Value;
                            }
                            else
                            {
                                argItem.Value = strVar;
                            }
                        }
                        break;
                    case "IFVAL":
                        if (0 == string.Compare(strType, "string"))
                        {
                            string strVal = attrs.GetNamedItem("ValueString").Value;

                            argItem.Value = strVal;
                        }
                        break;
                    case "CONDITION":
                        string strCondition = attrs.GetNamedItem("Condition").Value;
                        argItem.Value = strCondition;
                        break;
                }
                args.Add(argItem);
            }

            return args;
        }

        private void addIfObject(ScriptElement ifObj)
        {
            this.m_ifObjs.Add(ifObj);
        }

    } // end of class
}
