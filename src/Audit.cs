/*
 * Runs a Windows audit rule set as a workflow activity. It resolves the AuditRules input from
 * either a set id or XML; when the XML carries a non-empty id, the stored set replaces it. It then
 * builds the script arguments: rules, start date, and the GVEvents, Events and Result ports, and
 * passes them to ExecuteDebug. Unlike the compliance activity, a load failure is logged and
 * rethrown, so the script does not run.
 */
using PolicyExecutor;
using System;
using System.Activities;
using System.Collections.Generic;
using log4net;
using System.Reflection;


namespace PolicyExecutor
{
	public sealed class Audit : ScriptActivity
	{
		public Audit()
		{
			DisplayName = "Audit";
		}

		public InArgument<WindowsAuditTemplate> AuditRules { get; set; }
		public string AuditRules_DisplayArg { get; set; }
		public InArgument<object> AuditRules_Item { get; set; }
		public string AuditRules_ItemProp { get; set; }

		public InArgument<DateTime> StartDate { get; set; }
		public string StartDate_DisplayArg { get; set; }
		public InArgument<object> StartDate_Item { get; set; }
		public string StartDate_ItemProp { get; set; }
		
		// Tell the designer about our script output values
		[Argument(ScriptArgType.result, Name = "GVEvents", DisplayName = "GV Events", Description = "PRISM Event(s)")]
		public OutArgument<IEnumerable<object>> GVEvents { get; set; }

		// Tell the designer about our script output values
		[Argument(ScriptArgType.result, Name = "Events", DisplayName = "Events", Description = "Event(s)")]
		public OutArgument<IEnumerable<object>> Events { get; set; }

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			// Bind member variables
			base.CacheMetadata(metadata);
		}

		// When the command is executed, look up the argument values and build a list so the host can run the user selected command
		protected override void Execute(NativeActivityContext context)
		{
			var args = new List<ScriptArgument>();

			// The run parameters are cleared before this execution builds its arguments.
			m_dicRunParameters.Clear();
			string strRules = AuditRules.Get(context).ToString();
			try
			{
				Guid auditRuleSetId = Guid.Empty;

				// An id input is loaded from the manager, and strRules becomes that set's XML.
				if (Guid.TryParse(strRules, out auditRuleSetId))
				{
					WindowsAuditRuleSet auditRuleSet = WindowsAuditRuleSetManager.Instance.LoadWindowsAuditRuleSet(auditRuleSetId);
					strRules = auditRuleSet.ToXmlString();
				}
				else
				{
					WindowsAuditRuleSet windowsAuditRuleSet = WindowsAuditRuleSet.FromXml(strRules);
					// If the XML does not parse into a set, strRules is passed on unchanged.
					if (windowsAuditRuleSet != null)
					{
						if (windowsAuditRuleSet.WindowsAuditRuleSetId != Guid.Empty)
						{
							WindowsAuditRuleSet auditRuleSet = WindowsAuditRuleSetManager.Instance.LoadWindowsAuditRuleSet(windowsAuditRuleSet.WindowsAuditRuleSetId);
							// A missing stored set is treated as an error naming the inline set,
							// rather than falling back to the inline XML.
							if (auditRuleSet == null)
							{
								throw new Exception("Unable to load the windows audit rule set " + windowsAuditRuleSet.Name);
							}
							strRules = auditRuleSet.ToXmlString();
						}
						else
						{
							logger.Warn("WindowAuditRuleSetId was empty");
						}
					}
				}
				
			}
			catch (Exception e)
			{
				logger.Error("Unable to get latest Audit Rule Set.", e);
				throw e;
			}

			args.Add(new ScriptArgument("AuditRules", AuditRules_ItemProp, typeof(WindowsAuditTemplate), strRules, AuditRules.Direction.ToString(), true));
			AddLinkedOjbect("AuditRules", AuditRules_Item.Get(context));


			// The value sent is the current local time at execution; the StartDate linked item is
			// attached afterwards.
			args.Add(new ScriptArgument("StartDate", StartDate_ItemProp, typeof(DateTime), DateTime.Now, StartDate.Direction.ToString(), true));
			AddLinkedOjbect("StartDate", StartDate_Item.Get(context));


			// Add result ports
			args.Add(new ScriptArgument("GVEvents", typeof(IEnumerable<object>), context, GVEvents, false, new ResultsFormatterDic(new[] { "Name", "Details", "Severity", "Source", "Category", "Date" }, "GVEvents")));
			args.Add(new ScriptArgument("Events", typeof(IEnumerable<object>), context, Events, false));
			args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

			// Run script with the given arguments
			ExecuteDebug(args);
		}

		private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
