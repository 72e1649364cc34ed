/*
 * Answers script-metadata lookups from an XML document embedded in the executing assembly as a
 * manifest resource. The document is parsed on the first call to any public lookup and kept in a
 * static field that later calls reuse. Each lookup selects the Object elements whose TypeName
 * attribute equals the given script name. It then reads their attributes or their InputParameters,
 * OutputParameters and Script children, and single-value lookups keep the last matching Object.
 * Parameter lookups turn Parameter and Member elements into ScriptArgument and
 * ScriptArgumentMember lists, and they wrap any failure in an Exception that carries the original
 * as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Threading;

namespace PolicyExecutor
{
    public static class XmlScriptRepository
    {
        /// <summary>
        /// Parsed repository shared by all lookups; it stays null until Init runs, and each public
        /// method checks it first to trigger Init.
        /// </summary>
        static XDocument xdoc;

        /// <summary>
        /// Loads the culture-specific resource into xdoc; callers invoke it only while xdoc is
        /// null.
        /// </summary>
        private static void Init()
        {
            String xmlResource = "PolicyExecutionEngine.Repository.objects{0}.xml";
            string culture = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            // English uses the unsuffixed name, and any other language appends an underscore and
            // its code. For example, culture "de" gives
            // PolicyExecutionEngine.Repository.objects_de.xml, while "en" gives
            // PolicyExecutionEngine.Repository.objects.xml.
            xmlResource = String.Format(xmlResource, (culture == "en" ? "" : String.Format("_{0}", culture)));
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream(xmlResource);
            // A missing resource yields a null stream and no other file is tried, so loading fails
            // with FileNotFoundException and xdoc stays null for the next call to retry. Parameter
            // lookups wrap this exception, and the other lookups rethrow it.
            if (stream == null)
                throw new FileNotFoundException("Cannot find PolicyExecutionEngine.Repository.objects.xml file.", xmlResource);
            XmlReader reader = XmlReader.Create(stream);
            xdoc = XDocument.Load(reader);
        }
        /// <summary>
        /// Maps ParameterName to Default for the input parameters that carry a Default attribute;
        /// parameters without one are left out, and no match gives an empty dictionary.
        /// </summary>
        public static Dictionary<String, String> DefaultValues(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();
                var d = new Dictionary<String, String>();

                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName).Select(c => c.Element("InputParameters"));
                foreach (var i in items.Descendants("Parameter"))
                {
                    if (i.Attribute("Default") != null && i.Attribute("Default").Value != null)
                       d.Add(i.Attribute("ParameterName").Value, i.Attribute("Default").Value);
                }
                return d;
            }
            catch (Exception e)
            {
                throw new Exception("Malformed InputParameters for XmlScriptRepository", e);
            }
        }
        /// <summary>
        /// Builds one In argument per input Parameter, in document order, across every Object with
        /// the given TypeName; no match gives an empty list.
        /// </summary>
        public static List<ScriptArgument> InputParameters(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();
                var args = new List<ScriptArgument>();

                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName).Select(c => c.Element("InputParameters"));

                var strParameterName = string.Empty;
                var strParameterType = string.Empty;
                var strParameterLabel = string.Empty;
                var strParameterDescription = string.Empty;
                var strParametersHidden = "False";
                bool bParameterRequired = false;
                foreach (var i in items.Descendants("Parameter"))
                {
                    // ParameterName, ParameterType and Label are required: if any is missing, a
                    // NullReferenceException is raised and reported as Malformed InputParameters.
                    strParameterName = i.Attribute("ParameterName").Value;
                    strParameterType = i.Attribute("ParameterType").Value;
                    strParameterLabel = i.Attribute("Label").Value;
                    // Description falls back to Label, Hidden falls back to "False" and Required
                    // falls back to false. Required is true only for the exact, case-sensitive
                    // text "True", so "true" counts as false.
                    strParameterDescription = (i.Attribute("Description") == null ? strParameterLabel : i.Attribute("Description").Value);
                    strParametersHidden = (i.Attribute("Hidden") == null ? "False" : i.Attribute("Hidden").Value);
                    bParameterRequired = (i.Attribute("Required") == null ?  false : String.Compare(i.Attribute("Required").Value, "True") == 0 ) ;
                    // Type.GetType without the throw flag returns null for an unknown type name,
                    // so the argument is then built with a null type. Convert.ToBoolean accepts
                    // "True" or "False" in any case and throws FormatException on any other Hidden
                    // text.
                    args.Add(new ScriptArgument(strParameterName, Type.GetType(strParameterType), null, "In", bParameterRequired, null, strParameterLabel, strParameterDescription, Convert.ToBoolean(strParametersHidden)));
                }
                return args;
            }
            catch (Exception e)
            {
                throw new Exception("Malformed InputParameters for XmlScriptRepository", e);
            }          
        }
        /// <summary>
        /// Lists the names of input parameters whose ParameterType is exactly System.DateTime;
        /// parameters that lack ParameterType are skipped rather than causing a failure.
        /// </summary>
        public static List<string> InputDateParameterNames(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();
                var args = new List<string>();

                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName).Select(c => c.Element("InputParameters"));
                if (items == null)
                    return args;

                foreach (var i in items.Descendants("Parameter"))
                {
                    if (i.Attribute("ParameterType") != null && "System.DateTime" == i.Attribute("ParameterType").Value)
                    {
                        args.Add(i.Attribute("ParameterName").Value);
                    }
                }
                return args;
            }
            catch (Exception e)
            {
                throw new Exception("Malformed InputParameters for XmlScriptRepository", e);
            }
        }
        /// <summary>
        /// Builds one Out, not-required argument per output Parameter, with its Member elements as
        /// members; unlike input parameters, the description falls back to ParameterName, not to
        /// Label.
        /// </summary>
        public static List<ScriptArgument> OutputParameters(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();

                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName).Select(c => c.Element("OutputParameters"));

                var strParameterName = string.Empty;
                var strParameterType = string.Empty;
                var strParameterLabel = string.Empty;
                var strMemberName = string.Empty;
                var strMemberType = string.Empty;
                var strMemberLabel = string.Empty;
                var strParameterDescription = string.Empty;
                var strMemberDescription = string.Empty;

                var args = new List<ScriptArgument>();
                foreach (var i in items.Descendants("Parameter"))
                {
                    strParameterName = i.Attribute("ParameterName").Value;
                    strParameterType = i.Attribute("ParameterType").Value;
                    strParameterLabel = i.Attribute("Label").Value;
                    strParameterDescription = (i.Attribute("Description") == null ? strParameterName : i.Attribute("Description").Value);

                    var members = new List<ScriptArgumentMember>();
                    // Descendants also picks up Member elements nested deeper under the Parameter,
                    // not only its direct children.
                    foreach (var j in i.Descendants("Member"))
                    {
                        strMemberLabel = j.Attribute("MemberLabel").Value;
                        strMemberName = j.Attribute("MemberName").Value;
                        strMemberType = j.Attribute("MemberType").Value;
                        strMemberDescription = (j.Attribute("Description") == null ? strMemberName : j.Attribute("Description").Value);
                        // Type names resolve case-insensitively, and an unknown name throws
                        // instead of yielding null.
                        members.Add(new ScriptArgumentMember(strMemberLabel, Type.GetType(strMemberType, true, true), strMemberName, strMemberDescription));
                    }
                    args.Add(new ScriptArgument(strParameterName, Type.GetType(strParameterType, true, true), null, "Out", false, members, strParameterDescription));
                }
                // An unknown script name, or one with no output Parameter, throws here. The catch
                // below wraps it, so callers see Malformed OutputParameters with this message as
                // the inner exception.
                if (args.Count <= 0)
                    throw new Exception("No Output parameters found.");
                return args;
            }
            catch (Exception e)
            {
                throw new Exception("Malformed OutputParameters for XmlScriptRepository", e);
            }            
        }

        /// <summary>
        /// Returns the members of the output parameter named ArrayName only when its ParameterType
        /// is exactly System.Array; any other name or type gives an empty list.
        /// </summary>
        public static List<ScriptArgumentMember> OutputArrayMembers(string ScriptName, string ArrayName)
        {
            try
            {
                if (xdoc == null)
                    Init();
               
                var members = new List<ScriptArgumentMember>();

                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == ScriptName).Select(c => c.Element("OutputParameters"));
                // Elements looks only at the direct Parameter children of OutputParameters,
                // whereas OutputParameters uses Descendants.
                foreach (var i in items.Elements("Parameter"))
                {
                    if (i.Attribute("ParameterName").Value == ArrayName && i.Attribute("ParameterType").Value == "System.Array")
                    {
                        foreach (var j in i.Descendants("Member"))
                        {
                            // Member descriptions are left empty here, and any Description
                            // attribute is ignored.
                            members.Add(new ScriptArgumentMember(j.Attribute("MemberLabel").Value, Type.GetType(j.Attribute("MemberType").Value, true, true), j.Attribute("MemberName").Value, ""));
                        }
                    }
                }
                return members;
            }
            catch (Exception e)
            {
                throw new Exception("Malformed OutputParameters for XmlScriptRepository", e);
            }
        }
        /// <summary>
        /// Returns the Description attribute of the last matching Object: an empty string when
        /// nothing matches, and null when that Object lacks the attribute.
        /// </summary>
        public static string Description(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();
                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName)
                    .Select(c => ((string)c.Attribute("Description")));

                string description = string.Empty;
                foreach (var item in items)
                    description = item;

                return description;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Applies the same last-match rule as Description to the ThreadingOptions attribute.
        /// </summary>
        public static string ThreadingOptions(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();
                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName)
                    .Select(c => ((string)c.Attribute("ThreadingOptions")));

                string options = string.Empty;
                foreach (var item in items)
                    options = item;
                
                return options;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Unlike Description, a missing match or an absent or empty ID attribute throws
        /// FileNotFoundException instead of returning empty.
        /// </summary>
        public static string ID(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();
                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName)
                    .Select(c => ((string)c.Attribute("ID")));

                string id = string.Empty;
                foreach (var item in items)
                    id = item;

                if(string.IsNullOrEmpty(id))
                    throw new FileNotFoundException("ID not found", "ID");

                return id;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Applies the same last-match rule as Description to DisplayName; an Object without the
        /// attribute gives null.
        /// </summary>
        public static string DisplayName(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();
                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName)
                    .Select(c => ((string)c.Attribute("DisplayName")));

                string DisplayName = string.Empty;
                foreach (var item in items)
                    DisplayName = item;

                return DisplayName;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// The string cast of the last matching Script element yields its whole text content. No
        /// match, no Script element or empty text throws FileNotFoundException.
        /// </summary>
        public static string Script(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();
                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName)
                    .Select(c => ((string)c.Element("Script")));

                string script = string.Empty;
                foreach (var item in items)
                {
                    script = item;
                }
                if (string.IsNullOrEmpty(script))
                    throw new FileNotFoundException("Script not found", "Script");

                return script;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Flattens every attribute of every matching Object, TypeName included, in document order;
        /// no match gives an empty list.
        /// </summary>
        public static List<XAttribute> ScriptAttributes(string strScriptName)
        {
            try
            {
                if (xdoc == null)
                    Init();

                var items = xdoc.Descendants("Object").Where(c => ((string)c.Attribute("TypeName")) == strScriptName);

                return items.Attributes().ToList();
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Returns the first Object whose TypeName equals the given name, or null when none does.
        /// </summary>
        static XElement GetActivtyElement(string activtyName)
        {
            var result = from c in xdoc.Descendants("Object")
                         where (string)c.Attribute("TypeName") == activtyName
                         select c;
            return result.FirstOrDefault<XElement>();
        }
    }
}
