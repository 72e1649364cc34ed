/*
 * Defines an activity that runs msiexec.exe directly for one MSI package and reports the outcome
 * through ExecuteAppLoader. Execute records every input plus the Result and ResultString outputs
 * in a ScriptArgument list. It then checks that the package and the log directory exist, builds
 * the msiexec command line from string flags and waits for the process to exit. Finally it writes
 * the return code and message into the last two list entries. Failed checks and a nonzero exit
 * code both give return code 1 with a message; exceptions are logged and rethrown.
 */
namespace PolicyExecutor
{
    using GVCommon;
    using log4net;
    using System;
    using System.Activities;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Text;

    public sealed class WindowsInstaller : ScriptActivity
    {
        public WindowsInstaller()
        {
            DisplayName = Activity_ResourceText.WindowsInstaller_DisplayName;
            // These three start as empty strings, so Get returns "" rather than null when the
            // designer leaves them unset; for LogFilePath this keeps ExpandEnvironmentVariables
            // from receiving null.
            NoRestart = new InArgument<string>(string.Empty);
            LogFilePath = new InArgument<string>(string.Empty);
            CommandLineArguments = new InArgument<string>(string.Empty);
        }

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_MsiPath_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_MsiPath_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> MsiPath { get; set; }

        /// <summary>
        /// Designer text for MsiPath, checked by ValidateRequiredString in CacheMetadata.
        /// </summary>
        public string MsiPath_DisplayArg { get; set; }

        public string MsiPath_Item { get; set; }

        public string MsiPath_ItemProp { get; set; }

        /// <summary>
        /// The mode inputs are strings compared with the exact text "True" in Execute; any other
        /// value, including "true", counts as off.
        /// </summary>
        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"True\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_InstallMsi_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_InstallMsi_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> InstallMsi { get; set; }

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "False")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_UninstallMsi_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_UninstallMsi_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> UnInstallMsi { get; set; }

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "True")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_QuietMode_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_QuietMode_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> QuietMode { get; set; }

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"False\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_AttendedMode_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_AttendedMode_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> UnAttendedMode { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_NoRestart_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_NoRestart_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> NoRestart { get; set; }

        [RequiredArgument]
        [DefaultValue(typeof(InArgument<string>), "\"False\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_ForceRestart_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_ForceRestart_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> ForceRestart { get; set; }

        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_LogFilePath_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_LogFilePath_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> LogFilePath { get; set; }

        public string LogFilePath_DisplayArg { get; set; }

        [DefaultValue(typeof(InArgument<string>), "\"\"")]
        [LocalizedDisplayName(typeof(Activity_ResourceText), "WindowsInstaller_IP_CommandLineArguments_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "WindowsInstaller_IP_CommandLineArguments_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Input")]
        public InArgument<string> CommandLineArguments { get; set; }

        public string CommandLineArguments_DisplayArg { get; set; }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "ScriptActivity_OP_ResultString_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "ScriptActivity_OP_ResultString_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "ScriptActivity_Output")]
        public OutArgument<string> ResultString { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            Logger.Info("CacheMetadata");
            try
            {
                // Only the package path's display text is validated; conflicting flags are not
                // rejected here but settled by the precedence in Execute.
                ValidateRequiredString(metadata, Activity_ResourceText.WindowsInstaller_IP_MsiPath_Label, MsiPath_DisplayArg);

                base.CacheMetadata(metadata);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            Logger.Info("CacheMetadata");
            try
            {
                // Collects the msiexec arguments; it stays empty on the failed-check paths.
                var stringBuilder = new StringBuilder();
                var msiPath = MsiPath.Get(context);
                var logFilePath = LogFilePath.Get(context);
                // Holds the extra command-line text and is distinct from scriptArgs.
                var args = CommandLineArguments.Get(context);

                // Starts at 0 and becomes 1 on every failure path.
                var returnCode = 0;
                string resultString = string.Empty;

                var scriptArgs = new System.Collections.Generic.List<ScriptArgument>();

                m_dicRunParameters.Clear();
                // Fixed order: the nine inputs at indices 0 to 8, Result at 9 and ResultString at
                // 10; inserting an entry shifts the indices used below.
                scriptArgs.Add(new ScriptArgument("MsiPath", typeof(string),MsiPath.Get(context), MsiPath.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("InstallMsi", typeof(string), InstallMsi.Get(context), InstallMsi.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("UninstallMsi", typeof(string), UnInstallMsi.Get(context), UnInstallMsi.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("QuietMode", typeof(string), QuietMode.Get(context), QuietMode.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("UnAttendedMode", typeof(string),  UnAttendedMode.Get(context),  UnAttendedMode.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("NoRestart", typeof(string),  NoRestart.Get(context),  NoRestart.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("ForceRestart", typeof(string), ForceRestart.Get(context), ForceRestart.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("LogFilePath", typeof(string),  LogFilePath.Get(context), LogFilePath.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("CommandLineArguments", typeof(string), CommandLineArguments.Get(context), CommandLineArguments.Direction.ToString(), true));
                scriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
                scriptArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));

                // Environment variables in the log path are expanded before its directory is
                // checked, so %TEMP%\setup.log is tested against the real temp folder.
                logFilePath = Environment.ExpandEnvironmentVariables(logFilePath);
                // File.Exists also returns false for a null or empty path, so an unset MsiPath
                // lands here.
                if (!File.Exists(msiPath))
                {
                    returnCode = 1;
                    resultString = string.Format("Could not find the Msi package {0}", msiPath);
                }
                else if (!string.IsNullOrEmpty(logFilePath) && !Directory.Exists(Path.GetDirectoryName(logFilePath)))
                {
                    // A bare file name such as setup.log has an empty directory part, which
                    // Directory.Exists reports as absent, so it is rejected with an empty name in
                    // the message.
                    returnCode = 1;
                    resultString = string.Format("The directory {0} does not exist", Path.GetDirectoryName(logFilePath));
                }
                else
                {
                    // Install takes precedence over uninstall; if neither is "True", no /i or /x
                    // switch is written and msiexec gets only the remaining options.
                    if (InstallMsi.Get(context) == "True")
                    {
                        stringBuilder.AppendFormat("/i \"{0}\"", msiPath);
                    }
                    else if (UnInstallMsi.Get(context) == "True")
                    {
                        stringBuilder.AppendFormat("/x \"{0}\"", msiPath);
                    }

                    // Quiet wins over passive, and below, no-restart wins over force-restart, so
                    // each pair adds at most one switch.
                    if (QuietMode.Get(context) == "True")
                    {
                        stringBuilder.Append(" /quiet");
                    }
                    else if (UnAttendedMode.Get(context) == "True")
                    {
                        stringBuilder.AppendFormat(" /passive");
                    }

                    if (NoRestart.Get(context) == "True")
                    {
                        stringBuilder.Append(" /norestart");
                    }
                    else if (ForceRestart.Get(context) == "True")
                    {
                        stringBuilder.Append(" /forcerestart");
                    }

                    // Example: C:\pkg\app.msi with InstallMsi, QuietMode and NoRestart at "True"
                    // and log C:\logs\app.log gives /i "C:\pkg\app.msi" /quiet /norestart /log
                    // "C:\logs\app.log".
                    if (!string.IsNullOrEmpty(logFilePath))
                    {
                        stringBuilder.AppendFormat(" /log \"{0}\"", logFilePath);
                    }

                    // Extra arguments are appended verbatim after all generated switches.
                    if (!string.IsNullOrEmpty(args))
                    {
                        stringBuilder.AppendFormat(" {0}", args);
                    }

                    // The full command line is shown before the process starts.
                    m_scriptEvents.OnDisplayMessage("BLACK", string.Format("msiexec.exe {0}", stringBuilder.ToString()));
                    using (Process process = new Process())
                    {
                        process.StartInfo.Arguments = stringBuilder.ToString();
                        process.StartInfo.FileName = "msiexec.exe";
                        process.Start();
                        // Blocks the activity until msiexec.exe exits, with no timeout.
                        process.WaitForExit();

                        // Only exit code 0 counts as success; every other code sets return code 1
                        // and puts the number in the message.
                        if (process.ExitCode == 0)
                        {
                            resultString = "Success";
                        }
                        else
                        {
                            returnCode = 1;
                            resultString = string.Format("msiexec.exe failed with exit code {0}", process.ExitCode);
                        }
                    }
                }
                // Reached on every path that does not throw, including failed checks, so
                // ResultString ends as "Success" or an error message.
                scriptArgs[9].SetResult(returnCode);
                // ResultString is set by assigning Result directly, whereas Result goes through
                // SetResult.
                scriptArgs[10].Result = resultString;
                ExecuteAppLoader(scriptArgs);
            }
            catch (Exception ex)
            {
                // Only the message is logged before the exception is rethrown to the workflow
                // runtime.
                Logger.Error(ex.Message);
                throw;
            }
        }

        private static readonly ILog Logger = LogManager.GetLogger(typeof(WindowsInstaller));
    }
}
