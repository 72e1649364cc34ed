/*
 * Runs the Windows Disk Cleanup tool as a workflow activity. Execute first looks for cleanmgr.exe.
 * If it is missing, it reports Result 1 with an explanation and stops. Otherwise it writes each of
 * the 21 boolean choices into the machine registry as a StateFlags9999 value under the matching
 * VolumeCaches handler key, then launches cleanmgr with /sagerun:9999 so the tool picks up those
 * choices. RunAsType decides how the process is started, and both the early exit and the normal
 * path end by handing the argument list, with Result and Details set, to ExecuteAppLoader.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using Microsoft.Win32;
using System.ComponentModel;
using System.Security.Principal;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed activity built on ScriptActivity; its inputs are category switches plus RunAsType,
    /// and its outputs are the inherited Result plus Details.
    /// </summary>
    public sealed class CleanMgr : ScriptActivity
	{
		/// <summary>
		/// Each bool literal converts implicitly to a constant InArgument&lt;bool&gt;, so every
		/// category defaults to false; a workflow that sets none of them writes 0 (disabled) to all
		/// 21 handler values before launching.
		/// </summary>
		public CleanMgr() : base()
		{
			DisplayName = Activity_ResourceText.CleanMgr_DisplayName;
			TemporarySetupFiles = false;
			DownloadedProgramFiles = false;
			TemporaryInternetFiles = false;
			OfflineWebpages = false;
			DebugDumpFiles = false;
			OldChkdskFiles = false;
			PreviousWindowsInstallations = false;
			RecycleBin = false;
			ServicePackBackupFiles = false;
			SetupLogFiles = false;
			SystemErrorMemoryDumpFiles = false;
			SystemErrorMinidumpFiles = false;
			TemporaryFiles = false;
			TemporaryWindowsInstallationFiles = false;
			Thumbnails = false;
			FilesDiscardedByWindowsUpgrade = false;
			PerUserArchivedWindowsErrorReportingFiles = false;
			PerUserQueuedWindowsErrorReportingFiles = false;
			SystemArchivedWindowsErrorReportingFiles = false;
			SystemQueuedWindowsErrorReportingFiles = false;
			WindowsUpgradeLogFiles = false;
		}

		/// <summary>
		/// One switch per Disk Cleanup category. Execute reads each one twice: once into the
		/// ScriptArgument list and once as a positional argument to UpdateRegistry, whose
		/// parameters must stay in the same order as those reads.
		/// </summary>
		public InArgument<bool> TemporarySetupFiles { get; set; }
		public InArgument<bool> DownloadedProgramFiles { get; set; }
		public InArgument<bool> TemporaryInternetFiles { get; set; }
		public InArgument<bool> OfflineWebpages { get; set; }
		public InArgument<bool> DebugDumpFiles { get; set; }
		public InArgument<bool> OldChkdskFiles { get; set; }
		public InArgument<bool> PreviousWindowsInstallations { get; set; }
		public InArgument<bool> RecycleBin { get; set; }
		public InArgument<bool> ServicePackBackupFiles { get; set; }
		public InArgument<bool> SetupLogFiles { get; set; }
		public InArgument<bool> SystemErrorMemoryDumpFiles { get; set; }
		public InArgument<bool> SystemErrorMinidumpFiles { get; set; }
		public InArgument<bool> TemporaryFiles { get; set; }
		public InArgument<bool> TemporaryWindowsInstallationFiles { get; set; }
		public InArgument<bool> Thumbnails { get; set; }
		public InArgument<bool> FilesDiscardedByWindowsUpgrade { get; set; }
		public InArgument<bool> PerUserArchivedWindowsErrorReportingFiles { get; set; }
		public InArgument<bool> PerUserQueuedWindowsErrorReportingFiles { get; set; }
		public InArgument<bool> SystemArchivedWindowsErrorReportingFiles { get; set; }
		public InArgument<bool> SystemQueuedWindowsErrorReportingFiles { get; set; }
		public InArgument<bool> WindowsUpgradeLogFiles { get; set; }

		/// <summary>
		/// Selects the launch path: "CLU" and "LocalSystem" pick the two ApplicationLoader calls,
		/// and any other value, including null, falls through to a direct Process.Start. The match
		/// is case-sensitive, so "clu" takes the last branch.
		/// </summary>
		[RequiredArgument]
		public InArgument<string> RunAsType { get; set; }
		/// <summary>
		/// Set to an explanatory message when cleanmgr.exe cannot be found, and to an empty string
		/// after any launch attempt, whether it succeeded or failed.
		/// </summary>
		public OutArgument<string> Details { get; set; }

		/// <summary>
		/// Adds no validation of its own; the RequiredArgument attribute on RunAsType is the only
		/// declared requirement in this class.
		/// </summary>
		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
		}

		/// <summary>
		/// Builds the ScriptArgument list, then either reports a missing executable or configures
		/// the registry and launches cleanmgr. Outcomes are written through SetResult on the list's
		/// Result and Details entries before ExecuteAppLoader receives the list.
		/// </summary>
		protected override void Execute(NativeActivityContext context)
		{
			List<ScriptArgument> CmdLineSeq = new List<ScriptArgument>();
			// Emptied at the start of each run so nothing left in the base-class dictionary by a
			// previous Execute carries into this one.
			m_dicRunParameters.Clear();

			// The list only records these input values; the registry is written from separate
			// reads of the same arguments further down, so changing one place does not change the
			// other.
			CmdLineSeq.Add(new ScriptArgument("TemporarySetupFiles", typeof(System.Boolean), TemporarySetupFiles.Get(context), TemporarySetupFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("DownloadedProgramFiles", typeof(System.Boolean), DownloadedProgramFiles.Get(context), DownloadedProgramFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("TemporaryInternetFiles", typeof(System.Boolean), TemporaryInternetFiles.Get(context), TemporaryInternetFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("OfflineWebpages", typeof(System.Boolean), OfflineWebpages.Get(context), OfflineWebpages.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("DebugDumpFiles", typeof(System.Boolean), DebugDumpFiles.Get(context), DebugDumpFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("OldChkdskFiles", typeof(System.Boolean), OldChkdskFiles.Get(context), OldChkdskFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("PreviousWindowsInstallations", typeof(System.Boolean), PreviousWindowsInstallations.Get(context), PreviousWindowsInstallations.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("RecycleBin", typeof(System.Boolean), RecycleBin.Get(context), RecycleBin.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("ServicePackBackupFiles", typeof(System.Boolean), ServicePackBackupFiles.Get(context), ServicePackBackupFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("SetupLogFiles", typeof(System.Boolean), SetupLogFiles.Get(context), SetupLogFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("SystemErrorMemoryDumpFiles", typeof(System.Boolean), SystemErrorMemoryDumpFiles.Get(context), SystemErrorMemoryDumpFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("SystemErrorMinidumpFiles", typeof(System.Boolean), SystemErrorMinidumpFiles.Get(context), SystemErrorMinidumpFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("TemporaryFiles", typeof(System.Boolean), TemporaryFiles.Get(context), TemporaryFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("TemporaryWindowsInstallationFiles", typeof(System.Boolean), TemporaryWindowsInstallationFiles.Get(context), TemporaryWindowsInstallationFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("Thumbnails", typeof(System.Boolean), Thumbnails.Get(context), Thumbnails.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("FilesDiscardedByWindowsUpgrade", typeof(System.Boolean), FilesDiscardedByWindowsUpgrade.Get(context), FilesDiscardedByWindowsUpgrade.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("PerUserArchivedWindowsErrorReportingFiles", typeof(System.Boolean), PerUserArchivedWindowsErrorReportingFiles.Get(context), PerUserArchivedWindowsErrorReportingFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("PerUserQueuedWindowsErrorReportingFiles", typeof(System.Boolean), PerUserQueuedWindowsErrorReportingFiles.Get(context), PerUserQueuedWindowsErrorReportingFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("SystemArchivedWindowsErrorReportingFiles", typeof(System.Boolean), SystemArchivedWindowsErrorReportingFiles.Get(context), SystemArchivedWindowsErrorReportingFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("SystemQueuedWindowsErrorReportingFiles", typeof(System.Boolean), SystemQueuedWindowsErrorReportingFiles.Get(context), SystemQueuedWindowsErrorReportingFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("WindowsUpgradeLogFiles", typeof(System.Boolean), WindowsUpgradeLogFiles.Get(context), WindowsUpgradeLogFiles.Direction.ToString(), true));
			CmdLineSeq.Add(new ScriptArgument("RunAsType", typeof(System.String), RunAsType.Get(context), RunAsType.Direction.ToString(), true));

			// Result (inherited) and Details are added as output entries bound to the context. The
			// branches below report back by calling SetResult on these entries, found by name.
			CmdLineSeq.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));
			CmdLineSeq.Add(new ScriptArgument("Details", typeof(System.String), context, this.Details, false));


            // Looked up once because both the early exit and the normal path write Details; Find
            // returns null when no entry has that name, hence the null checks.
            ScriptArgument sa_Details = CmdLineSeq.Find(a => a.Name.Equals("Details"));
			// Checks the three candidate locations; when none has cleanmgr.exe, the registry is
			// left untouched and nothing is launched.
			if (!DoesCleanMgrExist())
			{
				ScriptArgument sa_Result = CmdLineSeq.Find(a => a.Name.Equals("Result"));
				// 1 marks failure here, as in the launch branches, and 0 marks success.
				if (sa_Result != null) { sa_Result.SetResult(1d); }
				if (sa_Details != null) { sa_Details.SetResult("Unable to find CleanMgr.exe. You may need to install the 'Desktop Experience' feature."); }

				// The list is still handed to ExecuteAppLoader so the failure code and message get
				// reported, and the return skips the registry update and launch.
				ExecuteAppLoader(CmdLineSeq);
				return;
			}

			// Create a ScriptArgument with a name that we're already expecting
			var sa_RunAsType = new ScriptArgument("RunAsType", typeof(System.String), RunAsType.Get(context), RunAsType.Direction.ToString(), true);
			// Checks the file system again, so the path matches DoesCleanMgrExist's result unless
			// the files change between the two calls.
			string Program = CleanMgrPath();
			// The 9999 must equal the number in the StateFlags9999 value name passed to
			// UpdateRegistry: /sagerun:N makes cleanmgr clean the categories whose StateFlagsN
			// value marks them enabled.
			string Arguments = "/sagerun:9999";
			string WorkingDirectory = null;
			string ProcessId = string.Empty;
			int SessionId = 3333;
			ApplicationLoader.PROCESS_INFORMATION procInfo = new ApplicationLoader.PROCESS_INFORMATION();

			//Check and set the registry to save the current cleanmgr settings.
			//https://technet.microsoft.com/en-us/library/cc753895.aspx
			UpdateRegistry("StateFlags9999",
				TemporarySetupFiles.Get(context),
					DownloadedProgramFiles.Get(context),
				TemporaryInternetFiles.Get(context),
				OfflineWebpages.Get(context),
				DebugDumpFiles.Get(context),
				OldChkdskFiles.Get(context),
						PreviousWindowsInstallations.Get(context),
				RecycleBin.Get(context),
						ServicePackBackupFiles.Get(context),
				SetupLogFiles.Get(context),
				SystemErrorMemoryDumpFiles.Get(context),
				SystemErrorMinidumpFiles.Get(context),
				TemporaryFiles.Get(context),
				TemporaryWindowsInstallationFiles.Get(context),
				Thumbnails.Get(context),
						FilesDiscardedByWindowsUpgrade.Get(context),
						PerUserArchivedWindowsErrorReportingFiles.Get(context),
						PerUserQueuedWindowsErrorReportingFiles.Get(context),
						SystemArchivedWindowsErrorReportingFiles.Get(context),
						SystemQueuedWindowsErrorReportingFiles.Get(context),
						WindowsUpgradeLogFiles.Get(context));

			// sa_RunAsType is a fresh entry built from the same argument, so its Value is this
			// run's RunAsType string; string.Compare returns 0 only on an exact, case-sensitive
			// match.
			if (string.Compare((string)sa_RunAsType.Value, "CLU") == 0)
			{ //if executing as CLU
				// CLU path: a true return from the loader sets Result 0 and false sets 1.
				// ProcessId goes in empty and is overwritten through the last out parameter, as is
				// SessionId.
				if (ApplicationLoader.StartProcessAsLoggedOnUser_FromRunProgram(Program, Arguments, WorkingDirectory, "Normal", false, ProcessId, "", "", out procInfo, out SessionId, out ProcessId))
				{
					ScriptArgument sa_result = CmdLineSeq.Find(a => a.Name.Equals("Result"));
					if (sa_result != null) { sa_result.SetResult(0); }
				}
				else
				{
					ScriptArgument sa_result = CmdLineSeq.Find(a => a.Name.Equals("Result"));
					if (sa_result != null) { sa_result.SetResult(1d); }
				}
			}
			else if (string.Compare((string)sa_RunAsType.Value, "LocalSystem") == 0)
			{	//if executing as LocalSystem
				// LocalSystem path: same success/failure mapping as the CLU branch, but through
				// StartProcessAndBypassUAC, which takes no process-id or session outputs.
				if (ApplicationLoader.StartProcessAndBypassUAC(Program, Arguments, WorkingDirectory, "Normal", false, out procInfo))
				{
					ScriptArgument sa_result = CmdLineSeq.Find(a => a.Name.Equals("Result"));
					if (sa_result != null) { sa_result.SetResult(0); }
				}
				else
				{
					ScriptArgument sa_result = CmdLineSeq.Find(a => a.Name.Equals("Result"));
					if (sa_result != null) { sa_result.SetResult(1); }
				}
			}
			else
			{ //if executing as LoggedInUser
				// Fallback for every other RunAsType: cleanmgr is started directly from this
				// process, so it runs under the executor's own account. With UseShellExecute
				// false, FileName is run as an executable and Arguments is passed unchanged.
				System.Diagnostics.ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.UseShellExecute = false;
				startInfo.FileName = Program;
				startInfo.WindowStyle = ProcessWindowStyle.Normal;
				startInfo.Arguments = Arguments;
				startInfo.WorkingDirectory = WorkingDirectory;

				try
				{
					// Process.Start returns once the process is launched and nothing waits for it,
					// so Result 0 here means cleanmgr started, not that cleanup finished.
					Process.Start(startInfo);
					ScriptArgument sa_result = CmdLineSeq.Find(a => a.Name.Equals("Result"));
					if (sa_result != null) { sa_result.SetResult(0); }
				}
				catch
				{
					// Any exception from the launch is swallowed and reported only as Result 1;
					// the exception text is not copied into Details.
					ScriptArgument sa_result = CmdLineSeq.Find(a => a.Name.Equals("Result"));
					if (sa_result != null) { sa_result.SetResult(1d); }
				}

			}

			// Details is emptied on every launch outcome, so callers must read Result to tell
			// success from failure.
			if (sa_Details != null) { sa_Details.SetResult(string.Empty); }
			// Hands the completed list, with Result and Details now set, to the base-class loader.
			ExecuteAppLoader(CmdLineSeq);
		}

		
		/// <summary>
		/// Returns the first existing path among windir\Sysnative, windir\System32 and
		/// windir\SysWOW64, or null if none has cleanmgr.exe. Sysnative comes first because a
		/// 32-bit process on 64-bit Windows sees System32 redirected to the 32-bit folder, while
		/// Sysnative reaches the native one.
		/// </summary>
		private static String CleanMgrPath()
		{
			// Path.Combine throws ArgumentNullException if the windir variable is undefined, so in
			// that case the method throws instead of returning null.
			string cleanmgrPath = Path.Combine(System.Environment.GetEnvironmentVariable("windir"), "Sysnative", "cleanmgr.exe");
			if (File.Exists(cleanmgrPath))
				return cleanmgrPath;

			cleanmgrPath = Path.Combine(System.Environment.GetEnvironmentVariable("windir"), "System32", "cleanmgr.exe");
			if (File.Exists(cleanmgrPath))
				return cleanmgrPath;

			cleanmgrPath = Path.Combine(System.Environment.GetEnvironmentVariable("windir"), "SysWOW64", "cleanmgr.exe");
			if (File.Exists(cleanmgrPath))
				return cleanmgrPath;

			// Null is the only not-found signal; DoesCleanMgrExist tests for exactly this.
			return null;
		}

		/// <summary>
		/// Public wrapper that answers whether the executable exists without exposing its path.
		/// </summary>
		public static bool DoesCleanMgrExist()
		{
			return (null != CleanMgrPath());
		}

		//Values for reference can be found here: https://technet.microsoft.com/en-us/library/cc753895.aspx
		public static void UpdateRegistry(string keyName, 
			bool boolTemporarySetupFiles,
			bool boolDownloadedProgramFiles,
			bool boolTemporaryInternetFiles,
			bool boolOfflineWebpages,
			bool boolDebugDumpFiles,
			bool boolOldChkDskFiles,
			bool boolPreviousWindowsInstallations,
			bool boolRecycleBin,
			bool boolServicePackCleanup,
			bool boolSetupLogFiles,
			bool boolSystemErrorMemoryDumpFiles,
			bool boolSystemErrorMiniDumpFiles,
			bool boolTemporaryFiles,
			bool boolTemporaryWindowsInstallationFiles,
			bool boolThumbnailCache,
			bool boolFilesDiscardedByWindowsUpdate,
			bool boolPerUserWindowsErrorReportingArchiveFiles,
			bool boolPerUserWindowsErrorReportingQueuedFiles,
			bool boolSystemWindowsErrorReportingArchiveFiles,
			bool boolSystemWindowsErrorReportingQueuedFiles,
			bool boolWindowsUpgradeLogFiles)
			
		{
			// Opens the 64-bit registry view explicitly, so a 32-bit host still updates the same
			// HKLM keys that native cleanmgr reads. The parameters are positional bools matched
			// one by one to handler keys, so swapping two arguments at the call site would write
			// one category's choice under another's key without any error.
			RegistryKey localMachineHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

			// Each handler gets its own value named keyName. Subkey names must match the ones
			// Windows registers, because UpdateKey skips any that do not exist.
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Active Setup Temp Folders", keyName, boolTemporarySetupFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Downloaded Program Files", keyName, boolDownloadedProgramFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Internet Cache Files", keyName, boolTemporaryInternetFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Offline Pages Files", keyName, boolOfflineWebpages);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Memory Dump Files", keyName, boolDebugDumpFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Old ChkDsk Files", keyName, boolOldChkDskFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Previous Installations", keyName, boolPreviousWindowsInstallations);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Recycle Bin", keyName, boolRecycleBin);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Service Pack Cleanup", keyName, boolServicePackCleanup);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Setup Log Files", keyName, boolSetupLogFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\System error memory dump files", keyName, boolSystemErrorMemoryDumpFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\System error minidump files", keyName, boolSystemErrorMiniDumpFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Temporary Files", keyName, boolTemporaryFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Temporary Setup Files", keyName, boolTemporaryWindowsInstallationFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Thumbnail Cache", keyName, boolThumbnailCache);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Upgrade Discarded Files", keyName, boolFilesDiscardedByWindowsUpdate);
			// The two per-user error-reporting switches map to the Archive and Queue handler keys;
			// the two system switches map to the System Archive and System Queue keys.
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Windows Error Reporting Archive Files", keyName, boolPerUserWindowsErrorReportingArchiveFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Windows Error Reporting Queue Files", keyName, boolPerUserWindowsErrorReportingQueuedFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Windows Error Reporting System Archive Files", keyName, boolSystemWindowsErrorReportingArchiveFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Windows Error Reporting System Queue Files", keyName, boolSystemWindowsErrorReportingQueuedFiles);
			UpdateKey(localMachineHive, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Windows Upgrade Log Files", keyName, boolWindowsUpgradeLogFiles);
		}

		/// <summary>
		/// Sets one DWORD on one handler key. A missing key is skipped and any exception, such as a
		/// denied write when not elevated, is discarded, so UpdateRegistry never reports which
		/// categories were actually set.
		/// </summary>
		private static void UpdateKey(RegistryKey hive, string key, string valueName, bool enabled)
		{
			try
			{
				// Opened writable because SetValue needs write access; OpenSubKey returns null
				// rather than throwing when the path is absent.
				RegistryKey openKey = hive.OpenSubKey(key, true);
				if (openKey != null)
				{
					openKey.SetValue(valueName, enabled ? 2 : 0, RegistryValueKind.DWord); //2=Enabled, 0=Disabled
				}
			}
			catch (Exception)
			{
			}
		}


	}
}
