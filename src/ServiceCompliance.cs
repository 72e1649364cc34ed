using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.IO;
using System.Xml.Serialization;
using System.ServiceProcess;
using CloudSAAS.Shared.Model;
using GVCommon;
using log4net;
using PolicyExecutionEngine.PolicyExecutor.Templates;
using System.Xml.Linq;
using PolicyExecutionEngine.PolicyExecutor;

namespace PolicyExecutor
{
    /// <summary>
    /// WindowsServiceCompilance Class
    /// </summary>
    public sealed class ServiceCompliance : ScriptActivity
    {

        /// <summary>
        /// One logger is shared by every instance of this activity, named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog logger
                = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Collects the events for this activity instance. Execute clears it first, so if the same
        /// instance runs again, only the events of that run are returned.
        /// </summary>
        ArrayList lsGvEvents = new ArrayList();

        /// <summary>
        /// Constructor for Service Compliance
        /// </summary>
        public ServiceCompliance()
        {

            // This is the name the workflow designer shows for this activity.
            DisplayName = "Service Compliance";

        }


        /// <summary>
        /// Service Compliance
        /// </summary>
        public InArgument<WindowsServiceCompliance> ServiceRules { get; set; }
        /// <summary>
        /// Field for Service Rules Field
        /// </summary>
        public string ServiceRules_DisplayArg { get; set; }
        /// <summary>
        /// Object to dictionary for Service Rules Field
        /// </summary>
        public InArgument<object> ServiceRules_Item { get; set; }
        /// <summary>
        /// Object property for Service Rules Field
        /// </summary>
        public string ServiceRules_ItemProp { get; set; }


        /// <summary>
        /// GVEventsOut
        /// </summary>
        public OutArgument<IEnumerable<object>> GVEvents { get; set; }

        /// <summary>
        /// CacheMetaData
        /// </summary>
        /// <param name="metadata"></param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {

            base.CacheMetadata(metadata);

        }

        /// <summary>
        /// Builds one event record for the GVEvents output. Date is UTC in a sortable format, for
        /// example "2020-01-31 14:05:09". Source is the local machine name.
        /// </summary>
        PSObject createGVEvent(string strServiceDisplayName, string strDesc, string strDetails, string strSeverity)
        {
            PSObject objGVE = new PSObject();
            objGVE.Properties.Add(new PSNoteProperty("Name", strServiceDisplayName));
            objGVE.Properties.Add(new PSNoteProperty("Date", DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss")));
            objGVE.Properties.Add(new PSNoteProperty("Description", strDesc ));
            objGVE.Properties.Add(new PSNoteProperty("Details", strDetails ));
            objGVE.Properties.Add(new PSNoteProperty("Severity", strSeverity ));
            objGVE.Properties.Add(new PSNoteProperty("Source", Environment.MachineName.ToString()));
            objGVE.Properties.Add(new PSNoteProperty("Category", "Service Compliance"));
            return objGVE;
        }


        /// <summary>
        /// Execute
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();
            lsGvEvents.Clear();
            int iResult = 0;
            // Run parameters are cleared first so that values from a previous execution do not
            // reach this run.
            m_dicRunParameters.Clear();

            //Processing for Service Compliance Rules

            string STR = ServiceRules.Get(context).ToString();
            // At this point args is still empty, so no "Result" argument is found here; the
            // failure is recorded for the Result set later. Execution also carries on into the try block.
            if (string.IsNullOrEmpty(STR))
            {
                m_scriptEvents.OnDisplayMessage("black", "ERROR: failed to retrieve Service Compliance");
                iResult = 1;
                ScriptArgument resultArgument = args.Where(a => a.Name.Equals("Result")).FirstOrDefault();
                if (resultArgument != null)
                {
                    resultArgument.SetResult(1);
                }
            }

            try
            {
                //Try to pull the entire compliance rule set from DB by Id, otherwise accept it from the workflow block
                Guid WindowsServiceComplianceSetId = Guid.Empty;

                // This serializer is only used when the input is inline XML rather than a bare
                // Guid.
                var serializer = new XmlSerializer(typeof(WindowsServiceComplianceSet));

                WindowsServiceComplianceSet WindowsServiceComplianceSet_ = null;

                //Is STR an ID
                try
                {
                    // A bare Guid means the whole rule set is loaded by id. STR is then replaced
                    // with its XML so that the ServiceRules argument later records the set that
                    // was actually used.
                    if (Guid.TryParse(STR, out WindowsServiceComplianceSetId))
                    {
                        WindowsServiceComplianceSet_ = WindowsServiceComplianceSetManager.Instance.LoadWindowsServiceComplianceSet(WindowsServiceComplianceSetId);

                        STR = WindowsServiceComplianceSet_.ToXmlString();
                    }
                    else
                    {
                        using (var reader = new StringReader(STR))
                        {
                            WindowsServiceComplianceSet_ = (WindowsServiceComplianceSet)serializer.Deserialize(reader);

                            // Inline XML that carries a non-empty Id is replaced by the stored set
                            // with that id. The inline entries are then ignored. Only XML with an
                            // empty Id is used as given.
                            if (WindowsServiceComplianceSet_.WindowsServiceComplianceSetId != Guid.Empty)
                            {
                                WindowsServiceComplianceSet_ = WindowsServiceComplianceSetManager.Instance.LoadWindowsServiceComplianceSet(WindowsServiceComplianceSet_.WindowsServiceComplianceSetId);
                            }
                            else
                            {
                                logger.WarnFormat("WindowsServiceComplianceSetId was empty. XML: {0}", STR);
                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                    logger.WarnFormat("Could not load Windows Service Compliance Set", ex);

                    // The error is rethrown to the outer catch, which reports it as a single
                    // "ERROR" event and skips every entry.
                    throw;
                }

                #region "Ok now lets parse the XML"

                //do the logic
                foreach (var thisWindowsServiceComplianceEntry in WindowsServiceComplianceSet_.Entries)
                {
                    // Here the entry's Service text is used as the service name. The recheck
                    // further down uses the display name instead.
                    ServiceController service = new ServiceController(thisWindowsServiceComplianceEntry.Service);

                    if (service == null)
                    {
                        m_scriptEvents.OnDisplayMessage("black", String.Format("Service Not Found [{0}]", thisWindowsServiceComplianceEntry.Service));
                        PSObject objGVE = createGVEvent(thisWindowsServiceComplianceEntry.Service, WindowsServiceComplianceSet_.Description, string.Format("Service doesn't exist. name: {0}", thisWindowsServiceComplianceEntry.Service), "Warning");
                        lsGvEvents.Add(objGVE);
                        continue;
                    }
                    else
                    {
                        //If there is no exception it will come here
                        try
                        {
                            // The constructor does not check the service name. Reading ServiceName
                            // is what fails when the service is missing, so this read acts as the
                            // existence check.
                            string serviceName = service.ServiceName;
                        }
                        catch (Exception ex)
                        {
                            m_scriptEvents.OnDisplayMessage("black", String.Format("Service Name Exception [{0}]", ex.Message));
                            PSObject objGVE = createGVEvent(thisWindowsServiceComplianceEntry.Service, WindowsServiceComplianceSet_.Description, string.Format("Service doesn't exist. name: {0}", thisWindowsServiceComplianceEntry.Service), "Warning");
                            lsGvEvents.Add(objGVE);
                            continue;
                        }


                        try
                        {
                            // The current status is mapped by name, ignoring case, onto the States
                            // flags. An entry is non-compliant when its States do not include the
                            // current status. If a status has no matching enum name, Enum.Parse
                            // throws, and the catch below reports it as a warning.
                            if (!thisWindowsServiceComplianceEntry.States.HasFlag((ServiceComplianceServiceState)Enum.Parse(typeof(ServiceComplianceServiceState), service.Status.ToString(), true)))
                            {
                                m_scriptEvents.OnDisplayMessage("black", String.Format("Service [{0}] status [{1}]", service.ServiceName, service.Status));

                                PSObject objGVE = createGVEvent(thisWindowsServiceComplianceEntry.Service, WindowsServiceComplianceSet_.Description, string.Format("Service state trigger set. Current state: {0}", service.Status.ToString()), "Information");
                                lsGvEvents.Add(objGVE);

                                // Start is only attempted when RestartService is set. If the
                                // service is already starting or running, Start throws, and the
                                // catch below reports it.
                                if (thisWindowsServiceComplianceEntry.RestartService)
                                {
                                    service.Start();
                                    objGVE = createGVEvent(thisWindowsServiceComplianceEntry.Service, WindowsServiceComplianceSet_.Description, string.Format("Service started."), "Information");
                                    lsGvEvents.Add(objGVE);

                                    if (thisWindowsServiceComplianceEntry.RecheckAfterXSeconds != null)
                                    {
                                        m_scriptEvents.OnDisplayMessage("black", String.Format("Waiting [{0}] seconds to recheck service [{1}] after attempt to start", thisWindowsServiceComplianceEntry.RecheckAfterXSeconds.Value, service.ServiceName));
                                        // The wait blocks the workflow thread. For example, a
                                        // value of 30 gives Thread.Sleep(30000), which is 30
                                        // seconds per entry.
                                        System.Threading.Thread.Sleep(thisWindowsServiceComplianceEntry.RecheckAfterXSeconds.Value * 1000);

                                        // A new controller is created because the existing one
                                        // caches Status until Refresh is called.
                                        var svcController = new ServiceController(service.DisplayName);
                                        m_scriptEvents.OnDisplayMessage("black", String.Format("After [{0}] seconds status is [{1}] for service [{2}]", thisWindowsServiceComplianceEntry.RecheckAfterXSeconds.Value, svcController.Status, svcController.ServiceName));

                                        if (!svcController.Status.Equals(ServiceControllerStatus.Running))
                                        {
                                            objGVE = createGVEvent(thisWindowsServiceComplianceEntry.Service, WindowsServiceComplianceSet_.Description, string.Format("Service not started after recheck of {0} seconds.", thisWindowsServiceComplianceEntry.RecheckAfterXSeconds.ToString()), "Error");
                                            lsGvEvents.Add(objGVE);
                                        }
                                    }
                                }

                                // The follow-up policy runs whether or not a restart was attempted
                                // or succeeded. It runs synchronously before the next entry is
                                // checked.
                                if (thisWindowsServiceComplianceEntry.PolicyIdToExecute != null)
                                {
                                    m_scriptEvents.OnDisplayMessage("black", String.Format("Starting policy for service [{0}]", service.ServiceName));
                                    objGVE = createGVEvent(thisWindowsServiceComplianceEntry.Service, WindowsServiceComplianceSet_.Description, string.Format("Running policy."), "Information");
                                    lsGvEvents.Add(objGVE);
                                    // PolicyParameters must not be null here, or ToList throws and
                                    // this entry is reported as an exception.
                                    ExecutePolicy.Execute(m_host, m_scriptEvents, m_resultsHandler, thisWindowsServiceComplianceEntry.PolicyIdToExecute.Value.ToString(), thisWindowsServiceComplianceEntry.PolicyParameters.ToList());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_scriptEvents.OnDisplayMessage("black", String.Format("Exception [{0}]", ex.Message));
                            PSObject objGVE = createGVEvent(thisWindowsServiceComplianceEntry.Service, WindowsServiceComplianceSet_.Description, string.Format("Exception Service name: {0} exception {1}", thisWindowsServiceComplianceEntry.Service, ex.Message), "Warning");
                            lsGvEvents.Add(objGVE);
                            continue;
                        }

                    }




                }

                #endregion

            }
            catch (Exception ex)
            {
                m_scriptEvents.OnDisplayMessage("black", String.Format("Exception [{0}]", ex.Message));
                // For whole-set failures the Name is "ERROR" and the message goes into both
                // Description and Details.
                PSObject objGVE = createGVEvent("ERROR", string.Format("Exeception[{0}]", ex.Message), string.Format("Error: {0}.", ex.Message), "Warning");
                lsGvEvents.Add(objGVE);
                // args is still empty here, so this lookup finds nothing. The failure is recorded
                // so that the Result set later reports it.
                iResult = 1;
                ScriptArgument resultArgument = args.Where(a => a.Name.Equals("Result")).FirstOrDefault();
                if (resultArgument != null)
                {
                    resultArgument.SetResult(1);
                }
            }

            // Whatever happened above, STR is passed on as the ServiceRules argument. It holds the
            // XML of the loaded set, or the original input.
            args.Add(new ScriptArgument("ServiceRules", ServiceRules_ItemProp, typeof(WindowsServiceCompliance), STR, ServiceRules.Direction.ToString(), true));
            AddLinkedOjbect("ServiceRules", ServiceRules_Item.Get(context));
            {

                // The column list sets which event properties are formatted for the results.
                // EntryType is never set by createGVEvent.
                ScriptArgument GVEventsOut = new ScriptArgument("GVEvents", typeof(IEnumerable<object>), context, GVEvents, false, new ResultsFormatterDic(new string[] { "Name", "Details", "Severity", "EntryType", "Source", "Category", "Date" }, "GVEvents"));
                GVEventsOut.SetResult(lsGvEvents.ToArray());
                args.Add(GVEventsOut);

                args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
                {
                    ScriptArgument resultArgument = args.Where(a => a.Name.Equals("Result")).FirstOrDefault();
                    if (resultArgument != null)
                    {
                        // Result is 1 if the rule set could not be retrieved or processed,
                        // otherwise 0.
                        resultArgument.SetResult(iResult);
                    }

                    // The app loader is called once, after all entries have been processed and the
                    // args have been built.
                    ExecuteAppLoader(args);
                }
            }
        }
    }



    #region Class: WindowsApplicationCompliance
    /// <summary>
    /// Struct to handle Windows Applications Data
    /// </summary>
    public struct WindowsApplicationCompliance
    {
        #region Private Fields
        private string _RuleSet;
        private XDocument _XDocRuleSet;
        #endregion Private Fields

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="str"></param>
        public WindowsApplicationCompliance(string str)
        {
            _RuleSet = str;
            // The constructor throws on null or malformed XML. The raw string is kept as given,
            // and the parsed copy is only used by Name().
            _XDocRuleSet = XDocument.Parse(str);
        }
        #endregion Constructor

        #region Public Definitions

        /// <summary>
        /// Name of the Rule
        /// </summary>
        /// <returns>string</returns>
        public string Name()
        {
            // Throws if the root element has no Name child.
            return _XDocRuleSet.Root.Element("Name").Value;
        }

        /// <summary>
        /// Parse the Rule Set
        /// </summary>
        /// <param name="str"></param>
        /// <returns>WindowsComplaince</returns>
        public static WindowsApplicationCompliance Parse(string str)
        {
            return new WindowsApplicationCompliance(str);
        }

        /// <summary>
        /// TryParse Rule Set
        /// </summary>
        /// <param name="value"></param>
        /// <param name="result"></param>
        /// <returns>bool</returns>
        public static bool TryParse(string value, out WindowsApplicationCompliance result)
        {
            // This never returns false. Invalid XML throws from the constructor instead.
            result = new WindowsApplicationCompliance(value);
            return true;
        }

        /// <summary>Performs an explicit conversion from <see cref="System.String"/> to <see cref="WindowsApplicationCompliance"/>.</summary>
        /// <param name="s">The value.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static explicit operator WindowsApplicationCompliance(string s)
        {
            return new WindowsApplicationCompliance(s);
        }

        /// <summary>Performs an implicit conversion from <see cref="WindowsApplicationCompliance"/> to <see cref="System.String"/>.</summary>
        /// <param name="p">The value.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator string(WindowsApplicationCompliance p)
        {
            return p.WindowsApplicationComplianceValue;
        }

        #endregion Public Definitions

        #region Public Properties

        /// <summary>
        /// Value of the Rule set
        /// </summary>
        public string WindowsApplicationComplianceValue
        {
            get
            {
                return _RuleSet;
            }
            set
            {
                // Setting the value does not re-parse, so Name() can go on reflecting the earlier
                // XML.
                _RuleSet = value;
            }
        }
        /// <summary>
        /// Write out the rule set
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return WindowsApplicationComplianceValue;
        }
        #endregion Public Properties
    }

    #endregion Struct: WindowsApplicationCompliance

    #region Struct: WindowsServiceCompliance
    /// <summary>
    /// Struct to handle Windows Services Data
    /// </summary>
    public struct WindowsServiceCompliance
    {
        #region Private Fields
        private string _RuleSet;
        private XDocument _XDocRuleSet;
        #endregion Private Fields

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="str"></param>
        public WindowsServiceCompliance(string str)
        {
            _RuleSet = str;
            // The constructor throws on null or malformed XML. The raw string is kept as given,
            // and the parsed copy is only used by Name().
            _XDocRuleSet = XDocument.Parse(str);
        }
        #endregion Constructor

        #region Public Definitions

        /// <summary>
        /// Name of the Rule
        /// </summary>
        /// <returns>string</returns>
        public string Name()
        {
            return _XDocRuleSet.Root.Element("Name").Value;
        }

        /// <summary>
        /// Parse the Rule Set
        /// </summary>
        /// <param name="str"></param>
        /// <returns>WindowsComplaince</returns>
        public static WindowsServiceCompliance Parse(string str)
        {
            return new WindowsServiceCompliance(str);
        }

        /// <summary>
        /// TryParse Rule Set
        /// </summary>
        /// <param name="value"></param>
        /// <param name="result"></param>
        /// <returns>bool</returns>
        public static bool TryParse(string value, out WindowsServiceCompliance result)
        {
            // This never returns false. Invalid XML throws from the constructor instead.
            result = new WindowsServiceCompliance(value);
            return true;
        }

        /// <summary>Performs an explicit conversion from <see cref="System.String"/> to <see cref="WindowsServiceCompliance"/>.</summary>
        /// <param name="s">The value.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static explicit operator WindowsServiceCompliance(string s)
        {
            return new WindowsServiceCompliance(s);
        }

        /// <summary>Performs an implicit conversion from <see cref="WindowsServiceCompliance"/> to <see cref="System.String"/>.</summary>
        /// <param name="p">The value.</param>
        /// <returns>
        /// The result of the conversion.
        /// </returns>
        public static implicit operator string(WindowsServiceCompliance p)
        {
            return p.WindowsServiceComplianceValue;
        }

        #endregion Public Definitions

        #region Public Properties

        /// <summary>
        /// Value of the Rule set
        /// </summary>
        public string WindowsServiceComplianceValue
        {
            get
            {
                return _RuleSet;
            }
            set
            {
                // Setting the value does not re-parse, so Name() can go on reflecting the earlier
                // XML.
                _RuleSet = value;
            }
        }
        /// <summary>
        /// Write out the rule set
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return WindowsServiceComplianceValue;
        }
        #endregion Public Properties
    }

    #endregion Struct: WindowsServiceCompliance
}
