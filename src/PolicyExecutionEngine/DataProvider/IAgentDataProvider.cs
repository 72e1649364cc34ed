using System;
using System.Collections.Generic;
using CloudSAAS.Shared.Model;

namespace DataProvider.Core
{
    /// <summary>
    /// Kind of client a data provider serves, read from the "ClientType" app setting.
    /// </summary>
    public enum DataProviderClientType
    {
        Agent
    }

    /// <summary>
    /// Agent-side access to the server's data. DataProviderFactory loads the implementation from
    /// the assembly named by the "Transport" app setting.
    /// </summary>
    public interface IAgentDataProvider
    {
        /// <summary>
        /// Tells the provider which kind of client uses it; called once, before validation.
        /// </summary>
        void SetDataProviderClientType(DataProviderClientType clientType);

        /// <summary>
        /// Returns true when the provider is usable as it is.
        /// </summary>
        bool ValidateAgentProvider();

        /// <summary>
        /// Tries to make a provider that failed validation usable; returns true on success.
        /// </summary>
        bool RepairDataProvider();

        /// <summary>
        /// Opens the connection to the server.
        /// </summary>
        void Connect(bool value);

        /// <summary>
        /// Closes the connection to the server.
        /// </summary>
        void Close();

        /// <summary>
        /// Fetches the document of the policy with the given id into xml. Returns 0 on success; any
        /// other value means xml is not to be used.
        /// </summary>
        int GetPolicy(string id, ref string xml);

        /// <summary>
        /// Returns the custom view definitions.
        /// </summary>
        IList<CustomObject> GetCustomObjects();

        /// <summary>
        /// Returns the application compliance set with the given id.
        /// </summary>
        WindowsApplicationComplianceSet GetWindowsApplicationComplianceSet(Guid id);

        /// <summary>
        /// Returns the event-log audit rule set with the given id.
        /// </summary>
        WindowsAuditRuleSet GetWindowsAuditRuleSet(Guid id);

        /// <summary>
        /// Returns the performance template set with the given id.
        /// </summary>
        WindowsPerformanceTemplateSet GetWindowsPerformanceTemplateSet(Guid id);

        /// <summary>
        /// Returns the service compliance set with the given id.
        /// </summary>
        WindowsServiceComplianceSet GetWindowsServiceComplianceSet(Guid id);
    }
}
