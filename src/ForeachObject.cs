/*
 * Turns one foreach element of a policy's XML into a tree of script elements. The public
 * constructor keeps the node, its attributes and the namespace manager. Read walks the node's
 * ForEachSequence.Activities children and reads each nested foreach, if-else, if or plain object
 * into its own ScriptElement. It then returns a fresh ForeachObject, built through the private
 * constructor, that carries the loop's script path, its arguments, the children and the same
 * ElementGuid. That GUID links the pieces: EACHELEMENT and the ForEachElement of each non-foreach
 * child hold one shared "$Element_" name.
 */
using System;
using System.Xml;
using System.Collections.Generic;


namespace PolicyExecutor
{
    public class ForeachObject : ScriptElement
    {
        public Parameters PolicyParameters { get; set; }        // Parameters from the Policy (Applies to the Values for the ScriptArguments)
        public string ElementGuid { get; set; }

        private string m_strType;
        private XmlNode m_node;
        private XmlAttributeCollection m_attrs;
        private XmlNamespaceManager m_xmlN;
        private List<ScriptElement> m_eachObjs = new List<ScriptElement>();

        public ForeachObject(XmlNamespaceManager xmlN, XmlNode foreachNode, XmlAttributeCollection foreachAttrs, Parameters parms)
            : base(foreachNode, parms)
        {
            m_xmlN = xmlN;
            m_node = foreachNode;
            m_attrs = foreachAttrs;
            PolicyParameters = parms;
            // The GUID's default form has its four hyphens removed and is upper-cased, leaving 32
            // hex digits. With "$Element_" in front, it gives this loop its own element name.
            ElementGuid = Guid.NewGuid().ToString().Replace("-", "").ToUpper();
        }
        
        /// <summary>
        /// Only Read calls this. The ElementGuid is passed in rather than regenerated, so the
        /// "$Element_" names already stored on the children and in EACHELEMENT still match.
        /// </summary>
        ForeachObject(string strName, string strScript, List<ScriptArgument> scriptArgs, Parameters parms, List<ScriptElement> eachObjs, string strElementGuid, bool bImpersonate)
            : base(strName, strScript, scriptArgs, parms)
        {
            m_eachObjs = eachObjs;
            PolicyParameters = parms;
            ElementGuid = strElementGuid;
            Impersonate = bImpersonate;
        }

        public List<ScriptElement> ForEachObjects { get { return m_eachObjs; } }

        public ScriptElement Read()
        {
            // Need to get Name and Value
            string strName = m_attrs.GetNamedItem("DisplayName").Value;
            // The DisplayName attribute selects the script. If the attribute is absent,
            // GetNamedItem returns null and the Value access throws. A null or empty script path
            // stops the read with an exception.
            string strScriptPath = ScriptReader.getScript(strName);
            if (string.IsNullOrEmpty(strScriptPath))
            {
                throw new Exception("Failed to get Foreach script");
            }

            #region Get Elements of Foreach
            XmlAttributeCollection whileAttrs = null;

            List<ScriptElement> seList = new List<ScriptElement>();

            // The foreach element must contain a ForEachSequence.Activities descendant under the
            // "p" prefix mapped in m_xmlN. SelectSingleNode takes the first one in document order
            // and returns null when there is none.
            XmlNode seqNode = m_node.SelectSingleNode("descendant::p:ForEachSequence.Activities", m_xmlN);
            // get sequence child nodes
            foreach (XmlNode childNode in seqNode)
            {
                ScriptElement se = null;
                whileAttrs = childNode.Attributes;

                // Each direct child is tested as foreach, then if-else, then if, then object, and
                // only the first match is read. A child that matches none adds nothing itself, but
                // its own children are still scanned below.
                if (Policy.isForeach(whileAttrs))
                {
                    se = new ForeachObject(m_xmlN, childNode, whileAttrs, this.PolicyParameters).Read();
                    // setImpersonate only ever turns this loop's flag on, so a single
                    // impersonating child is enough for the whole loop.
                    setImpersonate(se);
                    seList.Add(se);
                }
                else if (Policy.isIfElse(whileAttrs))
                {
                    se = new IfElseObject(m_xmlN, childNode, whileAttrs, this.PolicyParameters).Read();
                    setImpersonate(se);
                    se.ForEachElement = "$Element_" + this.ElementGuid;
                    seList.Add(se);
                }
                else if (Policy.isIf(whileAttrs))
                {
                    se = new IfObj(m_xmlN, childNode, whileAttrs, this.PolicyParameters).Read();
                    setImpersonate(se);
                    se.ForEachElement = "$Element_" + this.ElementGuid;
                    seList.Add(se);
                }
                else if (Policy.isObject(whileAttrs))
                {
                    se = new ScriptObject(childNode, whileAttrs, this.PolicyParameters).Read();
                    se.ForEachElement = "$Element_" + this.ElementGuid;
                    setImpersonate(se);
                    seList.Add(se);
                }
                // get Foreach child nodes
                foreach (XmlNode elementChildNode in childNode.ChildNodes)
                {
                    XmlAttributeCollection attrs = elementChildNode.Attributes;
                    if (Policy.isForeach(attrs))
                    {
                        se = new ForeachObject(m_xmlN, elementChildNode, attrs, this.PolicyParameters).Read();
                        setImpersonate(se);
                        seList.Add(se); continue;
                    }
                    if (Policy.isIfElse(attrs))
                    {
                        se = new IfElseObject(m_xmlN, elementChildNode, attrs, this.PolicyParameters).Read();
                        setImpersonate(se);
                        se.ForEachElement = "$Element_" + this.ElementGuid;
                        seList.Add(se); continue;
                    }
                    if (Policy.isIf(attrs))
                    {
                        se = new IfObj(m_xmlN, elementChildNode, attrs, this.PolicyParameters).Read();
                        setImpersonate(se);
                        se.ForEachElement = "$Element_" + this.ElementGuid;
                        seList.Add(se); continue;
                    }

                    if (Policy.isObject(attrs))
                    {
                        se = new ScriptObject(elementChildNode, attrs, this.PolicyParameters).Read();
                        setImpersonate(se);
                        se.ForEachElement = "$Element_" + this.ElementGuid;
                        seList.Add(se);
                    }
                }
            }
            #endregion

            return new ForeachObject(strName, strScriptPath, ForeachArgumentCollection(m_attrs, false), PolicyParameters, seList, ElementGuid, Impersonate);
        }

        /// <summary>
        /// Takes the script's declared inputs, then its outputs, both looked up by DisplayName, and
        /// fills the recognised names from the foreach element's attributes: EACHVAR from
        /// CollectionName, EACHELEMENT from this loop's "$Element_" name, ITEMPROPERTY from
        /// ItemProperty and ITEMVALUE from ItemValue. Any other argument keeps the value the reader
        /// gave it. An attribute is read only when its argument is declared.
        /// </summary>
        private List<ScriptArgument> ForeachArgumentCollection(XmlAttributeCollection attrs, bool bValueRequired)
        {
            List<ScriptArgument> lTempSa = ScriptReader.getInputParameters(attrs.GetNamedItem("DisplayName").Value);

            List<ScriptArgument> lSa = new List<ScriptArgument>();

            // Iterate through arguments to find the EACHVAR - which is a match for XML Element
            foreach (ScriptArgument sa in lTempSa)
            {
                switch (sa.Name)
                {
                    case "EACHVAR":
                        // CollectionName -> EachVar is a match
                        string strCollectionVar = attrs.GetNamedItem("CollectionName").Value;
                        sa.Value = strCollectionVar;
                        break;
                    case "EACHELEMENT":
                        sa.Value = "$Element_" + ElementGuid;
                        break;
                    case "ITEMPROPERTY":
                        string strProperty = attrs.GetNamedItem("ItemProperty").Value;
                        sa.Value = strProperty;
                        break;
                    case "ITEMVALUE":
                        string strItemValue = attrs.GetNamedItem("ItemValue").Value;
                        sa.Value = strItemValue;
                        break;
                }
                lSa.Add(sa);
            }

            // Now do Output Arguments - which would be Item Value
            List<ScriptArgument> saOutList = ScriptReader.getOutputParameters(attrs.GetNamedItem("DisplayName").Value);
            foreach (ScriptArgument saOut in saOutList)
            {
                switch (saOut.Name)
                {
                    case "ITEMVALUE":
                        string strItemValue = attrs.GetNamedItem("ItemValue").Value; 
                        saOut.Value = strItemValue;
                        break;
                }
                lSa.Add(saOut);
            }

            return lSa;
        }
    }
}
