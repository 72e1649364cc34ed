/*
 * Opens a Google search for SearchFor through PowerShell and the Shell.Application COM object,
 * reporting Result and ResultString. Execute builds the argument list, then branches on whether
 * the current Windows identity is the system account. If so, it needs a logged-on user and starts
 * the command through ApplicationLoader; otherwise it runs powershell.exe directly with
 * System.Diagnostics.Process. Every path sets both results on their ScriptArgument entries and
 * ends with ExecuteAppLoader.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class SearchGoogle : ScriptActivity
    {
        public SearchGoogle()
        {
            this.DisplayName = Activity_ResourceText.SearchGoogle_DisplayName;
        }

        // Define an activity input argument of type string
        public InArgument<string> SearchFor { get; set; }
        public string SearchFor_DisplayArg { get; set; }
        public InArgument<Object> SearchFor_Item { get; set; }
        public string SearchFor_ItemProp { get; set; }

        // Define an activity output argument of type string
        public OutArgument<string> ResultString { get; set; }



        #region Metadata

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Validate that our required string is neither null nor empty.
            ValidateRequiredString(
            metadata,
            Activity_ResourceText.SearchGoogle_IP_SearchFor_Label,
            this.SearchFor_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Make sure all our run time parameters are clear.
            this.m_dicRunParameters.Clear();

            // Run-time Input Parameters.

            lstScriptArgs.Add(new ScriptArgument("SearchFor", this.SearchFor_ItemProp, typeof(String), this.SearchFor.Get(context), this.SearchFor.Direction.ToString(), true));
            this.AddLinkedOjbect("SearchFor", this.SearchFor_Item.Get(context));


            // Run-time Output Parameters.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            lstScriptArgs.Add(new ScriptArgument("ResultString", typeof(System.String), context, this.ResultString, false));

            bool blIsSystemAccount = false;
            // WindowsIdentity is disposable, so the using block releases it as soon as IsSystem
            // has been read.
            using (System.Security.Principal.WindowsIdentity curWinPrincipal = System.Security.Principal.WindowsIdentity.GetCurrent())
            {
                blIsSystemAccount = curWinPrincipal.IsSystem;
            }

            string strRunProgramPath = "powershell.exe";
            string strRunProgramArgs;
            // The -Command text is opened with a double quote here and closed below; "" inside a
            // verbatim string is one quote character.
            strRunProgramArgs = @"-executionPolicy ByPass -NoLogo -NonInteractive -NoProfile -WindowStyle Hidden -Command """;
            // EscapeDataString percent-encodes the query, so "a b&c" becomes "a%20b%26c" and
            // cannot split the URL; the backslash-escaped quotes keep the URL quoted inside the
            // outer -Command quotes.
            strRunProgramArgs += String.Format(@"(New-Object -Com Shell.Application).Open(\""https://www.google.ca/search?q={0}\"")", Uri.EscapeDataString(this.SearchFor.Get(context)));
            strRunProgramArgs += @"""";

            string strRunWorkingDirectory = null;

            // The two result entries are looked up by name in the list just built so they can be
            // set here; Find returns null when no entry matches, hence the null checks.
            ScriptArgument scResult = lstScriptArgs.Find(delegate(ScriptArgument a) { return a.Name.Equals("Result"); });
            ScriptArgument scResultString = lstScriptArgs.Find(delegate(ScriptArgument a) { return a.Name.Equals("ResultString"); });

            // Under the system account the command is not run directly; it goes through
            // ApplicationLoader, which first needs at least one logged-in user.
            if (blIsSystemAccount)
            {
                // Check whether any users are logged in.
                if (ApplicationLoader.NumberOfLoggedInUsers() == 0)
                {
                    // With no user logged in, Result is set to 1 and the message says so, and
                    // ExecuteAppLoader still runs with these preset values.
                    if (scResult != null)
                        scResult.SetResult(1);
                    if (scResultString != null)
                        scResultString.SetResult("SearchGoogle could not be launched. There are no users logged in.");
                    this.ExecuteAppLoader(lstScriptArgs);
                }
                else
                {
                    ApplicationLoader.PROCESS_INFORMATION procInfo;
                    int ShowCmd = (int)ApplicationLoader.eShowWindow.Normal;
                    string service_comment;

                    // The empty strings and false are passed as fixed values; the boolean return
                    // alone decides which results are set.
                    if (ApplicationLoader.StartProcessAsLoggedOnUser_FromRunProgram(strRunProgramPath, strRunProgramArgs,
                    strRunWorkingDirectory, "Normal", false, "", "", "",
                    out procInfo, out ShowCmd, out service_comment))
                    {
                        //success
                        if (scResult != null)
                            scResult.SetResult(0);
                        if (scResultString != null)
                            scResultString.SetResult("Success");
                    }
                    else
                    {
                        // Failed
                        if (scResult != null)
                            scResult.SetResult(1d);
                        if (scResultString != null)
                            scResultString.SetResult("SearchGoogle could not be launched. There are no users logged in.");
                    }

                    // Called after either outcome, so Result and ResultString are already set when
                    // the list is handed over.
                    this.ExecuteAppLoader(lstScriptArgs);
                }
            }
            else
            {
                try
                {
                    System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
                    myProcess.StartInfo = new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = strRunProgramPath,
                        Arguments = strRunProgramArgs,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                    };

                    string strStdOut = string.Empty;
                    myProcess.Start();
                    // Reading to the end of standard output blocks until PowerShell closes the
                    // stream, which keeps the redirected pipe from filling.
                    while (!myProcess.StandardOutput.EndOfStream)
                    {
                        strStdOut += myProcess.StandardOutput.ReadLine() + "\r\n";
                    }

                    // The PowerShell exit code is used directly as Result.
                    if (scResult != null)
                        scResult.SetResult(myProcess.ExitCode);
                    if (scResultString != null)
                        scResultString.SetResult("Success");
                }
                catch (Exception ex)
                {
                    if (scResult != null)
                        scResult.SetResult(1d);
                    // Any failure to start or read the process, such as powershell.exe not being
                    // found, lands here and its exception message is reported.
                    if (scResultString != null)
                        scResultString.SetResult("Error launching browser: " + ex.Message);
                }


                this.ExecuteAppLoader(lstScriptArgs);
            }

        }
        #endregion
    }
}
