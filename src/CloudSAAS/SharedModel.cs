using System;
using System.Collections.Generic;

namespace CloudSAAS.Shared.Model
{
    /// <summary>
    /// When an application compliance rule fires: when the application is installed, when it is
    /// not installed, or on every check.
    /// </summary>
    public enum ApplicationComplianceTriggerState
    {
        Installed,
        NotInstalled,
        Always
    }

    /// <summary>
    /// Name and value of one parameter handed to the policy that a compliance rule runs; copied
    /// into PolicyExecutor.PolicyParameter.
    /// </summary>
    public class PolicyScheduleParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Service states a service compliance rule accepts. The members are named like
    /// System.ServiceProcess.ServiceControllerStatus, so a status name parses into this type, and
    /// each is a separate bit, so a rule may accept several states at once.
    /// </summary>
    [Flags]
    public enum ServiceComplianceServiceState
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 4,
        Running = 8,
        ContinuePending = 16,
        PausePending = 32,
        Paused = 64
    }

    /// <summary>
    /// Custom view definition fetched from the data provider; views are looked up by Name.
    /// </summary>
    public class CustomObject
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Information about this device, cached with XmlSerializer in the results cache folder.
    /// </summary>
    public class DeviceInformation
    {
    }

    /// <summary>
    /// Severity of the event raised when a performance counter crosses a template threshold.
    /// </summary>
    public enum PrileFenEventSeverity
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// One application compliance rule as the server sends it. Application, Version and Publisher
    /// are plain text or, when the matching IsRegex flag is set, regular expressions.
    /// </summary>
    public class WindowsApplicationComplianceEntry
    {
        public string Application { get; set; }
        public bool ApplicationIsRegex { get; set; }
        public string Version { get; set; }
        public bool VersionIsRegex { get; set; }
        public string Publisher { get; set; }
        public bool PublisherIsRegex { get; set; }
        public ApplicationComplianceTriggerState ApplicationTriggerState { get; set; }
        public Guid? PolicyIdToExecute { get; set; }
        public bool Uninstall { get; set; }
        public List<PolicyScheduleParameter> Parameters { get; set; }
    }

    /// <summary>
    /// Application compliance set as the server sends it; Hash identifies its version.
    /// </summary>
    public class WindowsApplicationComplianceSet
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<WindowsApplicationComplianceEntry> Entries { get; set; }
        public string Hash { get; set; }
    }

    /// <summary>
    /// One event-log audit rule as the server sends it. Level is the engine's own flags type, so
    /// the local rule takes it over unchanged.
    /// </summary>
    public class WindowsAuditRule
    {
        public string LogFile { get; set; }
        public string Source { get; set; }
        public string ExcludeEvents { get; set; }
        public string IncludeEvents { get; set; }
        public PolicyExecutor.WindowsAuditRuleLevel Level { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Event-log audit rule set as the server sends it; Hash identifies its version.
    /// </summary>
    public class WindowsAuditRuleSet
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<WindowsAuditRule> Rules { get; set; }
        public string Hash { get; set; }
    }

    /// <summary>
    /// One performance counter threshold as the server sends it. A null threshold means no limit on
    /// that side. The server spells the threshold properties "Threshhold".
    /// </summary>
    public class WindowsPerformanceTemplate
    {
        public string Counter { get; set; }
        public string Description { get; set; }
        public PrileFenEventSeverity EventSeverity { get; set; }
        public int? ThreshholdGreaterThan { get; set; }
        public int? ThreshholdLessThan { get; set; }
    }

    /// <summary>
    /// Performance template set as the server sends it; Hash identifies its version.
    /// </summary>
    public class WindowsPerformanceTemplateSet
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<WindowsPerformanceTemplate> Templates { get; set; }
        public string Hash { get; set; }
    }

    /// <summary>
    /// One service compliance rule as the server sends it. A null RecheckAfterXSeconds means no
    /// recheck after a start.
    /// </summary>
    public class WindowsServiceComplianceEntry
    {
        public string Service { get; set; }
        public Guid? PolicyIdToExecute { get; set; }
        public ServiceComplianceServiceState States { get; set; }
        public int? RecheckAfterXSeconds { get; set; }
        public bool RestartService { get; set; }
        public List<PolicyScheduleParameter> Parameters { get; set; }
    }

    /// <summary>
    /// Service compliance set as the server sends it; Hash identifies its version.
    /// </summary>
    public class WindowsServiceComplianceSet
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<WindowsServiceComplianceEntry> Entries { get; set; }
        public string Hash { get; set; }
    }
}

namespace CloudSAAS.Shared.ParameterDesignerModel
{
    /// <summary>
    /// Editor the parameter designer shows for an activity argument: a plain text box or a password
    /// box.
    /// </summary>
    public enum ParameterTemplateType
    {
        CommonTextBox,
        CommonPasswordTextBox
    }
}
