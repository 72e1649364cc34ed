using GVCommon;
using PolicyExecutionEngine;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;

namespace PolicyExecutor
{
}
