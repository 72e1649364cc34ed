/*
 * Describes Windows service compliance rules as XML-serializable sets of entries, each built from
 * the shared model by copying its fields. The ServiceCompliance activity reads a set's Entries one
 * at a time. When a service's current status is not among the entry's States, it reports the
 * state, may start the service and recheck it, and may run the policy named by PolicyIdToExecute
 * with PolicyParameters.
 */
using log4net;
using System;
using System.Xml.Serialization;
using GVCommon;
using PolicyExecutionEngine.PolicyExecutor.Templates;

namespace PolicyExecutor
{
    /// <summary>
    /// Class for Windows Services Data
    /// </summary>
    [XmlRoot("WindowsServiceComplianceEntryWrapper")]
    public class WindowsServiceComplianceEntry
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WindowsServiceComplianceEntry() { }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="complianceEntry"></param>
        public WindowsServiceComplianceEntry(CloudSAAS.Shared.Model.WindowsServiceComplianceEntry complianceEntry)
        {
            // Fields are copied one for one, and a shared entry with no Parameters list makes the
            // loop below throw a NullReferenceException.
            Service = complianceEntry.Service;
            PolicyIdToExecute = complianceEntry.PolicyIdToExecute;
            States = complianceEntry.States;
            RecheckAfterXSeconds = complianceEntry.RecheckAfterXSeconds;
            RestartService = complianceEntry.RestartService;
            System.Collections.Generic.List<PolicyParameter> PolicyParametersList = new System.Collections.Generic.List<PolicyParameter>();
            foreach (CloudSAAS.Shared.Model.PolicyScheduleParameter policyParam in complianceEntry.Parameters)
            {
                PolicyParametersList.Add(new PolicyParameter() { Name = policyParam.Name, Value = policyParam.Value });
            }
            PolicyParameters = PolicyParametersList;
        }

        /// <summary>
        /// Implicit operator for Windows Services Data
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public static implicit operator WindowsServiceComplianceEntry(CloudSAAS.Shared.Model.WindowsServiceComplianceEntry template)
        {
            return new WindowsServiceComplianceEntry(template);
        }

        [XmlElement("Service")]
        public string Service { get; set; }


        /// <summary>
        /// Null means no policy is run for a non-compliant service; otherwise ServiceCompliance
        /// runs it with PolicyParameters.
        /// </summary>
        [XmlElement("PolicyIdToExecute")]
        public Guid? PolicyIdToExecute { get; set; }

        /// <summary>
        /// A flags value. ServiceCompliance parses the service status name case-insensitively into
        /// this enum and acts only when that flag is not set, so a service whose status is among
        /// the listed states is left alone.
        /// </summary>
        [XmlElement("States")]
        public CloudSAAS.Shared.Model.ServiceComplianceServiceState States { get; set; }

        /// <summary>
        /// Seconds to wait after a start before checking the service again. ServiceCompliance
        /// sleeps this value times 1000 ms, so 30 waits 30000 ms, and null skips the recheck.
        /// </summary>
        [XmlElement("RecheckAfterXSeconds")]
        public int? RecheckAfterXSeconds { get; set; }

        /// <summary>
        /// When true, ServiceCompliance calls Start on a service whose status is not among States.
        /// </summary>
        [XmlElement("RestartService")]
        public bool RestartService { get; set; }


        [XmlElement("PolicyParameters")]
        public System.Collections.Generic.List<PolicyParameter> PolicyParameters { get; set; }

    }




    #region Class: WindowsServiceComplianceSet
    /// <summary>
    /// Class for Windows Services Data
    /// </summary>
    [XmlRoot("WindowsServiceComplianceSet")]
    public class WindowsServiceComplianceSet : TemplateSet
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WindowsServiceComplianceSet() { }
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="complianceSet"></param>
        public WindowsServiceComplianceSet(CloudSAAS.Shared.Model.WindowsServiceComplianceSet complianceSet)
        {
            // complianceSet and its Entries must not be null, and each entry is converted through
            // the WindowsServiceComplianceEntry implicit operator.
            WindowsServiceComplianceSetId = complianceSet.Id;
            Name = complianceSet.Name;
            Description = complianceSet.Description;
            Entries = new System.Collections.Generic.List<WindowsServiceComplianceEntry>();
            foreach (CloudSAAS.Shared.Model.WindowsServiceComplianceEntry template in complianceSet.Entries)
            {
                var entry = (WindowsServiceComplianceEntry)template;
                Entries.Add(entry);
            }
            Hash = complianceSet.Hash;
        }

        /// <summary>
        /// Implicit operator for Windows Services Data
        /// </summary>
        /// <param name="templateSet"></param>
        /// <returns></returns>
        public static implicit operator WindowsServiceComplianceSet(CloudSAAS.Shared.Model.WindowsServiceComplianceSet templateSet)
        {
            return new WindowsServiceComplianceSet(templateSet);
        }

        [XmlElement("Id")]
        public Guid WindowsServiceComplianceSetId { get; set; }


        [XmlElement("Name")]
        public string Name { get; set; }


        [XmlElement("Description")]
        public string Description { get; set; }


        /// <summary>
        /// Each entry is written as a repeated Templates element, the same layout the application
        /// sets use.
        /// </summary>
        [XmlElement("Templates")]
        public System.Collections.Generic.List<WindowsServiceComplianceEntry> Entries { get; set; }

        [XmlAttribute("Hash")]
        public string Hash { get; set; }

    }
    #endregion Class: WindowsServiceComplianceSet
}
