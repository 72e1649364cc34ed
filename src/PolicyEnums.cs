/*
 * Declares where a policy executes (locally, remotely or as the logged-on user) and a set of
 * status codes that rise from NONE = 2 to DONE = 7.
 */
using System.Xml.Serialization;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Microsoft.PowerShell;
using log4net;
using PolicyExecutionEngine;

namespace PolicyExecutor
{
    public enum PolicyExecutionType
    {
        Local,
        Remote,
        CurrentLoggedOnUser
    }
    public enum PolicyStatus { NONE = 2, QUEUED = 3, READING = 4, STARTED = 5, EXECUTING = 6, DONE = 7 };
}
