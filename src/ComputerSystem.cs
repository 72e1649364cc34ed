/*
 * Workflow activity with no inputs that reports general facts about the machine: domain, model,
 * name, manufacturer, owner, memory, description, status, processor count and system type. Execute
 * registers each of these ten string outputs, plus the inherited Result, as output ScriptArguments
 * bound to the context, then passes the list to ExecuteDebug.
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
    public sealed class ComputerSystem : ScriptActivity
    {
		public ComputerSystem()
			: base()
		{
            DisplayName = Activity_ResourceText.ComputerSystem_DisplayName;
        }

		/// <summary>
		/// Every output is a string, including TotalPhysicalMemory and NumberOfProcessors, so
		/// consumers receive text and must parse it before doing arithmetic.
		/// </summary>
		public OutArgument<string> Domain { get; set; }
		public OutArgument<string> Model { get; set; }
		public OutArgument<string> Name { get; set; }
		public OutArgument<string> Manufacturer { get; set; }
		public OutArgument<string> PrimaryOwnerName { get; set; }
		public OutArgument<string> TotalPhysicalMemory { get; set; }
		public OutArgument<string> Description { get; set; }
		public OutArgument<string> Status { get; set; }
		public OutArgument<string> NumberOfProcessors { get; set; }
		public OutArgument<string> SystemType { get; set; }

		protected override void Execute(NativeActivityContext context)
		{
			List<ScriptArgument> CmdLineSeq = new List<ScriptArgument>();
			// Emptied at the start of each run so base-class parameters from an earlier Execute do
			// not carry over.
			m_dicRunParameters.Clear();

			// Each output is registered under a name identical to its property, so renaming a
			// property means updating the matching string here.
			CmdLineSeq.Add(new ScriptArgument("Domain", typeof(String), context, Domain, false));
			CmdLineSeq.Add(new ScriptArgument("Model", typeof(String), context, Model, false));
			CmdLineSeq.Add(new ScriptArgument("Name", typeof(String), context, Name, false));
			CmdLineSeq.Add(new ScriptArgument("Manufacturer", typeof(String), context, Manufacturer, false));
			CmdLineSeq.Add(new ScriptArgument("PrimaryOwnerName", typeof(String), context, PrimaryOwnerName, false));
			CmdLineSeq.Add(new ScriptArgument("TotalPhysicalMemory", typeof(String), context, TotalPhysicalMemory, false));
			CmdLineSeq.Add(new ScriptArgument("Description", typeof(String), context, Description, false));
			CmdLineSeq.Add(new ScriptArgument("Status", typeof(String), context, Status, false));
			CmdLineSeq.Add(new ScriptArgument("NumberOfProcessors", typeof(String), context, NumberOfProcessors, false));
			CmdLineSeq.Add(new ScriptArgument("SystemType", typeof(String), context, SystemType, false));

			CmdLineSeq.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

			ExecuteDebug(CmdLineSeq);
		}
	}
}
