/*
 * Workflow activity that reports the machine's desktop monitors as a list of objects with seven
 * fields, from manufacturer and type to screen size and status, plus the inherited Result, by
 * passing its ScriptArgument list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ServiceProcess;
using System.ComponentModel;
using System.Management.Automation;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class DesktopMonitor : ScriptActivity
    {
		public DesktopMonitor()
			: base()
		{
            DisplayName = Activity_ResourceText.DesktopMonitor_DisplayName;
        }

		public OutArgument<IEnumerable<object>> DesktopMonitorInfo { get; set; }

		protected override void Execute(NativeActivityContext context)
		{
			List<ScriptArgument> CmdLineSeq = new List<ScriptArgument>();
			m_dicRunParameters.Clear();

			// Unlike the sibling activities, this formatter is labelled "DesktopMonitorInfo"
			// instead of "object", and its field array is built inline on every run.
			CmdLineSeq.Add(new ScriptArgument("DesktopMonitorInfo", typeof(IEnumerable<object>), context, DesktopMonitorInfo, false, new ResultsFormatterDic(new string[]
				{ "MonitorManufacturer", "MonitorType", "PixelsPerXLogicalInch","PixelsPerYLogicalInch","ScreenHeight","ScreenWidth","Status"},"DesktopMonitorInfo")));

			CmdLineSeq.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

			ExecuteDebug(CmdLineSeq);
		}
	}
}
