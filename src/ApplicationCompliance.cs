/*
 * Runs a Windows application compliance set as a workflow activity. It first resolves the set from
 * the ApplicationRules input, which is either a set id or serialized XML. Then, for each entry, it
 * checks whether the application is installed and compares that with the entry's trigger state.
 * When an entry triggers, it may run a policy and may uninstall the application, re-checking
 * afterwards. Every problem is recorded as an event in the shared lsGvEvents list, which is
 * cleared at the start of each Execute. The events, the rules and a Result code become script
 * arguments handed to ExecuteAppLoader.
 */
using PolicyExecutor;
using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Reflection;
using System.Xml.Serialization;
using log4net;
using System.IO;
using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{
	public sealed class ApplicationCompliance : ScriptActivity
	{
		public ApplicationCompliance()
		{
			DisplayName = "Application Compliance";
		}

		/// <summary>
		/// Each input follows the same four-member pattern: the workflow argument, its display
		/// text, a linked item object and the item property name passed to ScriptArgument.
		/// </summary>
		public InArgument<WindowsApplicationCompliance> ApplicationRules { get; set; }
		public string ApplicationRules_DisplayArg { get; set; }
		public InArgument<object> ApplicationRules_Item { get; set; }
		public string ApplicationRules_ItemProp { get; set; }

		// Tell the designer about our script output values
		[Argument(ScriptArgType.result, Name = "GVEvents", DisplayName = "GV Events", Description = "PRISM Event(s)")]
		public OutArgument<IEnumerable<object>> GVEvents { get; set; }

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			// Bind member variables
			base.CacheMetadata(metadata);
		}

		/// <summary>
		/// Instance field reused across executions, so Execute clears it before collecting events
		/// for the current run.
		/// </summary>
		private readonly ArrayList lsGvEvents = new ArrayList();
		private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Builds one event as a PowerShell object whose property names match the columns given to
		/// ResultsFormatterDic for GVEvents. Date is the current UTC time formatted as "yyyy-MM-dd
		/// HH:mm:ss". Severity and EntryType both receive strSeverity. Source is the local machine
		/// name.
		/// </summary>
		private PSObject createGVEvent(string strServiceDisplayName, string strDesc, string strDetails, string strSeverity)
		{
			return new PSObject
			{
				Properties =
				{
					new PSNoteProperty("Name", strServiceDisplayName),
					new PSNoteProperty("Date", DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss")),
					new PSNoteProperty("Description", strDesc),
					new PSNoteProperty("Details", strDetails),
					new PSNoteProperty("Severity", strSeverity),
					new PSNoteProperty("EntryType", strSeverity),
					new PSNoteProperty("Source", Environment.MachineName),
					new PSNoteProperty("Category", "Application Compliance")
				}
			};
		}

		// When the command is executed, look up the argument values and build a list so the host can run the user selected command
		protected override void Execute(NativeActivityContext context)
		{
			var args = new List<ScriptArgument>();
			lsGvEvents.Clear();

			String strRules = ApplicationRules.Get(context).ToString();
			bool bUninstalled = false;
			if (string.IsNullOrEmpty(strRules))
			{
				// Execution does not stop here, and args is still empty, so no Result port is
				// found yet; the final Result is decided after the ports are added below.
				m_scriptEvents.OnDisplayMessage("black", "ERROR: failed to retrieve Application Compliance");
				var result = args.Where(a => a.Name.Equals("Result")).FirstOrDefault();
				if (result != null)
					result.SetResult(1);
			}

			try
			{
				Guid windowsApplicationComplianceSetId = Guid.Empty;
				XmlSerializer serializer = new XmlSerializer(typeof(WindowsApplicationComplianceSet));

				WindowsApplicationComplianceSet windowsApplicationComplianceSet;
				try
				{
					// A bare id loads the stored set, and strRules is replaced with its XML so the
					// script receives the full rules rather than the id.
					if (Guid.TryParse(strRules, out windowsApplicationComplianceSetId))
					{
						windowsApplicationComplianceSet = (WindowsApplicationComplianceSet)WindowsApplicationComplianceSetManager.Instance.LoadWindowsApplicationComplianceSet(windowsApplicationComplianceSetId);
						strRules = windowsApplicationComplianceSet.ToXmlString();
					}
					else
					{
						using (StringReader sr = new StringReader(strRules))
						{
							windowsApplicationComplianceSet = (WindowsApplicationComplianceSet)serializer.Deserialize(sr);
							// Inline XML that carries a non-empty id is swapped for the stored set
							// with that id, but strRules keeps the inline XML text; with an empty
							// id the deserialized inline set is used as is.
							if (windowsApplicationComplianceSet.WindowsApplicationComplianceSetId != Guid.Empty)
							{
								windowsApplicationComplianceSet = (WindowsApplicationComplianceSet)WindowsApplicationComplianceSetManager.Instance.LoadWindowsApplicationComplianceSet(windowsApplicationComplianceSet.WindowsApplicationComplianceSetId);
							}
							else
							{
								logger.WarnFormat("WindowsApplicationComplianceSetId was empty. XML: {0}", strRules);
							}
						}
					}

				}
				catch (Exception e)
				{
					logger.WarnFormat("Could not load Windows Application Compliance Set", e);
					// The rethrow reaches the outer catch, which records an ERROR event instead of
					// stopping; argument building and ExecuteAppLoader still run afterwards.
					throw;
				}


				// Names, versions and publishers are trimmed before matching; each flag marks
				// whether its field is treated as a regular expression.
				foreach (WindowsApplicationComplianceEntry windowsApplicationComplianceEntry in windowsApplicationComplianceSet.Entries)
				{
					ApplicationCriteria appCriteria = new ApplicationCriteria();
					appCriteria.Application = windowsApplicationComplianceEntry.Application.Trim();
					appCriteria.ApplicationIsRegex = windowsApplicationComplianceEntry.ApplicationIsRegex;
					appCriteria.Version = windowsApplicationComplianceEntry.Version.Trim();
					appCriteria.VersionIsRegex = windowsApplicationComplianceEntry.VersionIsRegex;
					appCriteria.Publisher = windowsApplicationComplianceEntry.Publisher.Trim();
					appCriteria.PublisherIsRegex = windowsApplicationComplianceEntry.PublisherIsRegex;
					appCriteria.Uninstall = windowsApplicationComplianceEntry.Uninstall;

					// see if the application is installed
					var appFoundInfo = ApplicationUtil.IsApplicationInstalled(appCriteria);
					// A non-null result means installed; appFoundInfo is kept because the
					// uninstall steps need its application name and uninstall strings.
					bool appFoundBoo = (appFoundInfo != null) ? true : false;
					bool bTakeAction = false;
					// Installed triggers only when the application is found, NotInstalled only
					// when it is missing, and Always in both cases; a mismatch adds a Warning
					// event, and any other trigger value takes no action.
					switch (windowsApplicationComplianceEntry.ApplicationTriggerState)
					{
						case ApplicationComplianceTriggerState.Installed:
							if (!appFoundBoo)
							{
								PSObject psAppMissing = createGVEvent(windowsApplicationComplianceEntry.Application, string.Format("Failed to find: {0}", windowsApplicationComplianceEntry.Application), string.Format("Application: {0} not found.", windowsApplicationComplianceEntry.Application), "Warning");
								lsGvEvents.Add(psAppMissing);
							}
							else
							{
								m_scriptEvents.OnDisplayMessage("black", string.Format("Application found trigger set: [{0}] ", windowsApplicationComplianceEntry.Application));
								bTakeAction = true;
							}
							break;

						case ApplicationComplianceTriggerState.NotInstalled:
							if (appFoundBoo)
							{
								PSObject psAppFound = createGVEvent(windowsApplicationComplianceEntry.Application, string.Format("Found: {0}", windowsApplicationComplianceEntry.Application), string.Format("Application: {0} found.", windowsApplicationComplianceEntry.Application), "Warning");
								lsGvEvents.Add(psAppFound);
							}
							else
							{
								m_scriptEvents.OnDisplayMessage("black", string.Format("Application NOT found trigger set: [{0}] ", windowsApplicationComplianceEntry.Application));
								bTakeAction = true;
							}

							break;

						case ApplicationComplianceTriggerState.Always:
							bTakeAction = true;
							break;


						default:
							break;
					}

					// take the scripted action
					if (bTakeAction)
					{
						// The policy runs before any uninstall, with the entry's parameters and
						// the id converted to a string.
						if (windowsApplicationComplianceEntry.PolicyIdToExecute != null)
						{
							m_scriptEvents.OnDisplayMessage("black", string.Format("Starting policy for application [{0}]", appCriteria.Application));

							// run embedded script
							ExecutePolicy.Execute(m_host, m_scriptEvents, m_resultsHandler, windowsApplicationComplianceEntry.PolicyIdToExecute.Value.ToString(), windowsApplicationComplianceEntry.PolicyParameters.ToList());
						}

						// uninstall the application?
						if ((appFoundBoo) && windowsApplicationComplianceEntry.Uninstall)
						{
							// try to uninstall 
							bUninstalled = ApplicationUtil.UninstallProgramFromWmi(appFoundInfo.Application);

							// uninstall by registry uninstall string
							if (!bUninstalled)
							{
								// The fallback is possible when either the normal or the quiet
								// uninstall string exists; with neither, a Warning event is logged
								// and bUninstalled stays false.
								if (string.IsNullOrEmpty(appFoundInfo.UninstallString) && string.IsNullOrEmpty(appFoundInfo.QuietUninstallString))
								{
									m_scriptEvents.OnDisplayMessage("black", string.Format("Failed to retrieve uninstall string: [{0}] ", windowsApplicationComplianceEntry.Application));
									PSObject psAppNotUninstalled = createGVEvent(appCriteria.Application, string.Format("Failed to retrieve uninstall string: {0}", appCriteria.Application), string.Format("Application: {0} not uninstalled.", windowsApplicationComplianceEntry.Application), "Warning");
									lsGvEvents.Add(psAppNotUninstalled);
								}
								else
								{

									m_scriptEvents.OnDisplayMessage("black", string.Format("Uninstall String: [{0}] ", windowsApplicationComplianceEntry.Application));

									bUninstalled = ApplicationUtil.Uninstall(appFoundInfo);


									if (!bUninstalled)
									{
										PSObject psAppNotUninstalled = null;
										// The error text is read from a static member of
										// ApplicationUtil after the Uninstall call, and is
										// included in the event only when it is non-empty.
										if (string.IsNullOrEmpty(ApplicationUtil.strErrorMsg))
										{
											m_scriptEvents.OnDisplayMessage("black", string.Format("Failed to uninstall: [{0}] ", windowsApplicationComplianceEntry.Application));
											psAppNotUninstalled = createGVEvent(windowsApplicationComplianceEntry.Application, string.Format("Failed to uninstall: {0}", windowsApplicationComplianceEntry.Application), string.Format("Application: {0} not uninstalled.", windowsApplicationComplianceEntry.Application), "Warning");
										}
										else
										{
											m_scriptEvents.OnDisplayMessage("black", string.Format("Failed to uninstall: [{0}], Error: {1} ", windowsApplicationComplianceEntry.Application, ApplicationUtil.strErrorMsg));
											psAppNotUninstalled = createGVEvent(windowsApplicationComplianceEntry.Application, string.Format("Failed to uninstall: {0}", windowsApplicationComplianceEntry.Application), string.Format("Application: {0} not uninstalled, Error: {1}.", windowsApplicationComplianceEntry.Application, ApplicationUtil.strErrorMsg), "Warning");
										}

										lsGvEvents.Add(psAppNotUninstalled);
									}
								}
							}

							// A reported success is confirmed by searching again with the same
							// criteria; if the application is still found, a Warning event is
							// added and the success flag is cleared.
							if (bUninstalled)
							{
								// verify App is uninstalled
								ApplicationDetails appFoundInfoChk = ApplicationUtil.IsApplicationInstalled(appCriteria);
								if (appFoundInfoChk != null)
								{
									PSObject psAppNotUninstalled = null;
									m_scriptEvents.OnDisplayMessage("black", string.Format("Failed to uninstall: [{0}]", windowsApplicationComplianceEntry.Application, ApplicationUtil.strErrorMsg));
									psAppNotUninstalled = createGVEvent(windowsApplicationComplianceEntry.Application, string.Format("Failed to uninstall: {0}", windowsApplicationComplianceEntry.Application), string.Format("Application: {0} not uninstalled, Error: {1}.", windowsApplicationComplianceEntry.Application, ApplicationUtil.strErrorMsg), "Warning");
									lsGvEvents.Add(psAppNotUninstalled);
									bUninstalled = false;
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				m_scriptEvents.OnDisplayMessage("black", string.Format("Exception [{0}]", e.Message));
				PSObject psAppNotUninstalled = null;
				psAppNotUninstalled = createGVEvent("ERROR", string.Format("Exeception[{0}]", e.Message), string.Format("Error: {0}.", e.Message), "Warning");
				lsGvEvents.Add(psAppNotUninstalled);

				var result = args.Where(a => a.Name.Equals("Result")).FirstOrDefault();
				if (result != null)
					result.SetResult(1);

			}

			// Add arguments
			args.Add(new ScriptArgument("ApplicationRules", ApplicationRules_ItemProp, typeof(WindowsApplicationCompliance), strRules, ApplicationRules.Direction.ToString(), true));
			AddLinkedOjbect("ApplicationRules", ApplicationRules_Item.Get(context));


			{
				// The column list shows these six properties of each event; Description and
				// EntryType are carried but not listed.
				var ga = new ScriptArgument("GVEvents", typeof(IEnumerable<object>), context, GVEvents, false, new ResultsFormatterDic(new[] { "Name", "Details", "Severity", "Source", "Category", "Date" }, "GVEvents"));
				// All events gathered during this run, including those from the catch block, are
				// published as the GVEvents result.
				ga.SetResult(lsGvEvents.ToArray());
				args.Add(ga);
			}

			// Add result port
			args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

			{
				// bUninstalled is overwritten only by entries that attempt an uninstall, so it
				// reflects the last such attempt. For example, if entry A is removed and verified
				// and entry B then triggers no uninstall, Result is 0; if no entry uninstalls
				// anything, Result is 1.
				var result = args.Where(a => a.Name.Equals("Result")).FirstOrDefault();
				if (result != null && bUninstalled != false)
					result.SetResult(0);
				else
					result.SetResult(1);
			}

			// Run script with the given arguments
			ExecuteAppLoader(args);
		}
	}
}
