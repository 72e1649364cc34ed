/*
 * Holds one policy run: its Amp XML, start parameters, timing, results and output parameters. The
 * full constructor merges start parameters into the Amp through PolicyHelper, while the
 * single-string constructor renames the model namespace, loads start object parameters and calls
 * BuildOutputParams. BuildOutputParams reads the declared output parameters from the start
 * object's embedded XML and the LinkManager links. It sorts them into LinkedOutputParms, grouped
 * by link key, and ValueOutputParms, holding the rest. The two Write methods render both
 * collections as XML or plain text, and the static queries classify designer XML nodes by their
 * attributes.
 */
namespace PolicyExecutor
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using System.IO;
	using System.Text;
	using System.Xml.Linq;
	using PolicyExecutor.Model;
	using PolicyExecutionEngine.ExtensionMethods;
	using System.Linq;

	public class Policy 
	{
		public PolicyExecutionType ExecutionType { get; set; }

		public string ConfiguratinData { get; set; }
		
		//impersonantion data in case of remote execution
		public string UserName { get; set; }
		public string Domain{ get; set; }
		public string Password{ get; set; }
		//.Net scemas
		private XmlNamespaceManager xmlN;

		//start parameters
		private Parameters m_StartParms = new Parameters();
		public string PolicyID { get; set; }
		public string PolicyInstanceID { get; set; }
		public string PolicyName { get; set; }
		//data for execution of a policy
		public Parameters PolicyParameters{ get; set; }
		public string StartParameters { get; set; }
		public string Amp { get; set; }
		public string PWS { get; set; }
		
		//time info
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public string LastRun { get; set; }
		
		//result info
		public string Results { get; set; }
		public PolicyStatus Status { get; set; }
		public string ResultsLocation { get; set; }
		public string Error { get; set; }
		public int ExitCode { get; set; }

		//impersanation for each script
		public bool Impersonate{ get; set; }
		public System.Version PolicyVersion { get; set; }
		public Guid PolicyScheduleId { get; set; }
		
		public int ScheduleInterval { get; set; }
		public string ScriptDirectory { get; set; }
		public string LogDirectory { get; set; }
		public string ResultsDirectory { get; set; }

		/// <summary>
		/// Gets and sets the current log level
		/// </summary>
		public int LogLevel { get; set; }

		/// <summary>
		/// Determines if we can delete the logs
		/// </summary>
		public bool ReadyForCleanUp { get; set; }

		/// <summary>
		/// Declared output parameters that no link claims; each keeps its own Value, and both
		/// writers read it.
		/// </summary>
		public List<PolicyOutputParameter> ValueOutputParms = new List<PolicyOutputParameter>();
		/// <summary>
		/// Linked output parameters grouped by the link's Item1 key; the writers read Result
		/// instead of Value when LinkedToProperty is set.
		/// </summary>
		public Dictionary<string, List<PolicyOutputParameter>> LinkedOutputParms = new Dictionary<string, List<PolicyOutputParameter>>();

		/// <summary>
		/// When strParameters is non-empty, both strings must be well-formed XML or XDocument.Parse
		/// throws. The merged document then replaces Amp, so Amp can differ from strAmpXml.
		/// </summary>
		public Policy(string strPolicyID, string strParameters, string strAmpXml, string strPolicyInstanceID, Guid? guidPolicyScheduleId)
		{
			PolicyID 			= strPolicyID;
			Amp					= strAmpXml;				//self explanatory
			PolicyInstanceID	= strPolicyInstanceID;		//self explanatory
			ExecutionType 		= PolicyExecutionType.Local;//self explanatory
			StartParameters		= strParameters;			//self explanatory
			
			if (!String.IsNullOrEmpty(strParameters))
			{
				XDocument doc = XDocument.Parse(Amp);
				XDocument param = XDocument.Parse(strParameters);
				PolicyHelper.SetStartParameters(param, doc);
                // Serializing the updated document back is the only way the SetStartParameters
                // changes reach the Amp string.
                Amp = doc.ToString();
			}

			PolicyParameters	= new Parameters("", strParameters);
			StartTime			= DateTime.MinValue;
			// Version and name are read from the caller's strAmpXml, not from the merged Amp.
			PolicyVersion		= AmpVersion.GetAmpFileVersion(strAmpXml);
			PolicyName 			= AmpVersion.GetPolicyName(strAmpXml);	//self explanatory
			ReadyForCleanUp		= false;

			// A null schedule id leaves PolicyScheduleId at Guid.Empty.
			if (guidPolicyScheduleId != null)
			{
				PolicyScheduleId = guidPolicyScheduleId.Value;
			}
		}

		/// <summary>
		/// Each instance gets a fresh GUID as instance id, and StartTime is the construction time
		/// rather than DateTime.MinValue.
		/// </summary>
		public Policy(string strAmpXml)
		{
			PolicyInstanceID = System.Guid.NewGuid().ToString();
			// The text replacement applies to every occurrence, so the parsed document and
			// BuildOutputParams see the renamed model types. m_StartParms and the version lookups
			// still receive the unchanged strAmpXml.
			Amp = strAmpXml.Replace("DesignerHost.Model","PolicyExecutor.Model");
			XDocument doc = XDocument.Parse(Amp);
			m_StartParms.SetStartObjectParms(strAmpXml);
			BuildOutputParams(doc);
			StartTime = DateTime.Now;
			PolicyVersion = AmpVersion.GetAmpFileVersion(strAmpXml);
			PolicyName = AmpVersion.GetPolicyName(strAmpXml);	//self explanatory
			ReadyForCleanUp = false;
		}

		public Policy()
		{
			ReadyForCleanUp = false;
		}

		/// <summary>
		/// The root's first Object element carries a Data attribute whose value is itself an XML
		/// document; parsing it yields the OutputParameters list. Each Parameter is stored under
		/// its ParameterName as (Label, ParameterType, value). A missing OutputParameters element
		/// leaves the dictionary untouched. A missing attribute throws NullReferenceException, and
		/// a repeated ParameterName makes Dictionary.Add throw ArgumentException.
		/// </summary>
		public void GetOutputParametersFromXML(XDocument doc, ref Dictionary<string, Tuple<string, string, object>> OutputParams)
		{

			XAttribute Attrib_Object =  doc.Root.Element("Object").Attribute("Data");
			XDocument Object_data = XDocument.Parse(Attrib_Object.Value);

			XElement OutputParameters = Object_data.Root.Element("OutputParameters");

            if (OutputParameters != null)
            {
                foreach (XElement param in OutputParameters.Elements("Parameter"))
                {
                    string pName = param.Attribute("ParameterName").Value;
                    string pLabel = param.Attribute("Label").Value;
                    string pType = param.Attribute("ParameterType").Value;
                    string pvalue = param.Attribute("Value").Value;

                    // Empty or whitespace-only values become null, so "  " is stored as a null
                    // value.
                    if (string.IsNullOrEmpty(pvalue) || string.IsNullOrWhiteSpace(pvalue))
                    {
                        OutputParams.Add(pName, new Tuple<string, string, object>(pLabel, pType, null));
                    } else if ("number".Equals(pType))
                    {
                        // The number, date and default branches all store the raw string; no
                        // conversion to the declared type happens here.
                        OutputParams.Add(pName, new Tuple<string, string, object>(pLabel, pType, pvalue));
                    } else if ("date".Equals(pType))
                    {
                        OutputParams.Add(pName, new Tuple<string, string, object>(pLabel, pType, pvalue));
                    } else
                    {
                        OutputParams.Add(pName, new Tuple<string, string, object>(pLabel, pType, pvalue));
                    }
                }
            }
		}

		/// <summary>
		/// Each link tuple names a group key in Item1 and an output parameter in Item4. The
		/// parameter is moved from OutputParams into the group's list in LinkedOutputParms.
		/// Whatever remains afterwards becomes a value parameter, so each declared parameter ends
		/// up in exactly one of the two collections.
		/// </summary>
		private void BuildOutputParams(XDocument doc)
		{
            XNamespace ns = "http://schemas.datacontract.org/2004/07/PolicyExecutor";
            // The LinkManager element is looked up in the data-contract namespace, so an element
            // without that namespace is not found.
            XElement xLinkManager = doc.Root.Element(ns + "LinkManager");
            LinkManager Links = xLinkManager.FromXElement<LinkManager>();

            List<Tuple<string, string, string, string>> lLinks = Links.GetAllOutputParamLinks();

            Dictionary<string, Tuple<string, string, object>> OutputParams = new Dictionary<string, Tuple<string, string, object>>();
            GetOutputParametersFromXML(doc, ref OutputParams);

			foreach (Tuple<string, string, string, string> tupLnk in lLinks)
			{
				List<PolicyOutputParameter> locallist = null;
				if (!LinkedOutputParms.ContainsKey(tupLnk.Item1))
				{
					locallist = new List<PolicyOutputParameter>();
					LinkedOutputParms.Add(tupLnk.Item1, locallist);
				}
				else
				{
					locallist = LinkedOutputParms[tupLnk.Item1];
				}

				// Throws KeyNotFoundException if a link names a parameter that was never declared
				// or that an earlier link already consumed.
				Tuple<string, string, object> outParam = OutputParams[tupLnk.Item4];

				// Removing the entry keeps a linked parameter from also being added to
				// ValueOutputParms below.
				OutputParams.Remove(tupLnk.Item4);

				// StringUtils splits Item1 at "." into the two values passed here, next to the
				// parameter's name, label, value and type.
				locallist.Add(new PolicyOutputParameter(tupLnk.Item4, outParam.Item1, outParam.Item3, 
                    StringUtils.SubstringBefore(tupLnk.Item1, "."), 
                    StringUtils.SubstringAfter(tupLnk.Item1, "."), outParam.Item2, null, null));
			}

            // Only parameters that no link claimed are still in the dictionary at this point.
            foreach (var v in OutputParams.Keys)
            {
                Tuple<string, string, object> item;

                if (OutputParams.TryGetValue(v, out item))
                {
                    ValueOutputParms.Add(new PolicyOutputParameter(v, OutputParams[v].Item1, OutputParams[v].Item3, null, null, OutputParams[v].Item2, null, null));
                }
            }
		}

		/// <summary>
		/// Writes one Parameter element with Name, DisplayName and Value children. Unlinked
		/// parameters write Value, linked ones write Result, and null is written as an empty
		/// string.
		/// </summary>
		private void WriteOutputParameterXmlElement(XmlTextWriter xml, PolicyOutputParameter pop)
		{
			xml.WriteStartElement("Parameter");
			xml.WriteElementString("Name", pop.Name);
			xml.WriteElementString("DisplayName", pop.DisplayName);

			if (string.IsNullOrEmpty(pop.LinkedToProperty))
			{
				xml.WriteStartElement("Value");
				xml.WriteValue(pop.Value == null ? "" : pop.Value);
				xml.WriteEndElement();
			}
			else
			{
				xml.WriteStartElement("Value");
				xml.WriteValue(pop.Result == null ? "" : pop.Result);
				xml.WriteEndElement();
			}

			xml.WriteEndElement();
		}

		public string WriteOutputParametersXml()
		{
			// With nothing to write, a fixed empty element is returned without creating any
			// writer.
			if (LinkedOutputParms.Count == 0 && ValueOutputParms.Count == 0)
			{
				return "<OutputParameters/>";
			}

			using(System.IO.StringWriter stringWriter = new System.IO.StringWriter())
			{
				using (XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter)) 
				{
					// No WriteStartDocument call is made, so the result has no XML declaration.
					// Linked groups are written first, in dictionary enumeration order, followed
					// by value parameters.
					xmlTextWriter.WriteStartElement("OutputParameters");

					foreach (var outparams in LinkedOutputParms.Values)
					{
						foreach (PolicyOutputParameter pop in outparams)
						{
							WriteOutputParameterXmlElement(xmlTextWriter, pop);
						}
					}

					foreach (var pop in ValueOutputParms)
					{	
						WriteOutputParameterXmlElement(xmlTextWriter, pop);
					}

					xmlTextWriter.WriteEndElement();
            
					return stringWriter.ToString();
				}
            }
		}

        /// <summary>
        /// Builds a text block: a header line, then one line per parameter of five spaces, the
        /// display name, ": " and the value. For example, "     Disk: 42". It returns an empty
        /// string when both collections are empty.
        /// </summary>
        public string WriteOutputParameters()
        {
			if (LinkedOutputParms.Count == 0 && ValueOutputParms.Count == 0)
			{
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder("Policy Output Parameters:");
            sb.AppendLine();

			foreach (var outparams in LinkedOutputParms.Values)
            {
				foreach (PolicyOutputParameter pop in outparams)
				{
					// Padding an empty string to width 5 yields the five-space indent.
					sb.Append("".PadLeft(5));
					sb.Append(pop.DisplayName);
					sb.Append(": ");
					if (string.IsNullOrEmpty(pop.LinkedToProperty))
					{
						sb.Append(pop.Value);
					}
					else
					{
						sb.Append(pop.Result);
					}
					sb.Append(Environment.NewLine);
				}
            }

            // Value parameters always print Value, since they carry no linked property.
            foreach (PolicyOutputParameter pop in ValueOutputParms)
            {
                sb.Append("".PadLeft(5));
                sb.Append(pop.DisplayName);
                sb.Append(": ");
                sb.Append(pop.Value);
                sb.AppendLine();
            }
            return sb.ToString();
        }

		/// <summary>
		/// Exposes the same Parameters object that the string constructor and SetParameters fill.
		/// </summary>
		public Parameters Params
		{
			get{ return m_StartParms; }
		}

		/// <summary>
		/// Sets out Start parameters from input XmlString
		/// </summary>
		/// <param name="strXmlParms">XMl from policy DB</param>
		public void SetParameters(string strXmlParms)
		{
			m_StartParms.SetParameters(strXmlParms);
		}

		//list of elements
		private List<ScriptElement> lScripts = new List<ScriptElement>();

		/// <summary>
		/// Return list of elements so it can be executed
		/// </summary>
		public List<ScriptElement> Elements
		{
			// Returns the live list, so changes a caller makes are seen by this policy.
			get{ return lScripts;}
		}

									#region " logic queries "

			/// <summary>
			/// These queries use string.Compare, which is case-sensitive. For example,
			/// TypeName="IfObject" makes isIf true and isObject false.
			/// </summary>
			public static bool isIfElse(XmlAttributeCollection attrs)
			{
				return (null != attrs.GetNamedItem("TypeName") && 
					0 == string.Compare("IfElse", attrs.GetNamedItem("TypeName").Value));
			}


			public static bool isIf(XmlAttributeCollection attrs)
			{
				return (null != attrs.GetNamedItem("TypeName") &&
					0 == string.Compare("IfObject", attrs.GetNamedItem("TypeName").Value));
			}


			/// <summary>
			/// Unlike the other queries, ForEach is recognized by the Name attribute, not by
			/// TypeName.
			/// </summary>
			public static bool isForeach(XmlAttributeCollection attrs)
			{
				return (null != attrs.GetNamedItem("Name") &&
					0 == string.Compare("ForEach", attrs.GetNamedItem("Name").Value));
			}


			/// <summary>
			/// Any node with a TypeName counts as an object unless it matches one of the three
			/// control-flow forms.
			/// </summary>
			public static bool isObject(XmlAttributeCollection attrs)
			{
				return (null != attrs.GetNamedItem("TypeName") &&
					!isForeach(attrs) && !isIf(attrs) && !isIfElse(attrs));
			}
		#endregion

		/// <summary>
		/// Option nodes are recognized by element name, not by attributes.
		/// </summary>
		private bool isIfOption(XmlNode node)
		{
			return(0 == string.Compare("IfElse.IfOption", node.Name));
		}


		private bool isElseOption(XmlNode node)
		{
			return(0 == string.Compare("IfElse.ElseOption", node.Name));
		}

		/// <summary>
		/// Reads the Data attribute of the root's first child and falls back to an empty string
		/// when it is absent.
		/// </summary>
		private string getStartObjectParms(XmlNode root)
		{
			//Starting point of Amp
			XmlAttributeCollection attrs = root.FirstChild.Attributes;
			if (null != attrs.GetNamedItem("Data"))
			{
				return (attrs.GetNamedItem("Data").Value);
			}
			return (string.Empty);
		}


		private void addScript(ScriptElement objScript)
		{
			try
			{
				lScripts.Add((ScriptElement)objScript);
			}
			catch(Exception e)
			{
				string err = e.Message;
			}
		}

		/// <summary>
		/// The flag only ever turns on; once any element asks for impersonation, it stays true for
		/// the policy.
		/// </summary>
		private void setImpersonate(ScriptElement obj)
		{
			if (!this.Impersonate)
			{
				this.Impersonate = obj.Impersonate;
			}
		}
	}
}
