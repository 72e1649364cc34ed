/*
 * Runs a PowerShell script, fetched by this activity's type name, and reports its outcome through
 * Result and ResultString. Execute writes the script to a uniquely named .ps1 file under the Agent
 * app-data folder, with a log path put into it, then launches powershell.exe. Under SYSTEM it
 * starts the script in a logged-on user's session and waits for the log file; otherwise it runs
 * the script directly and captures standard output. The script and log are deleted only when
 * Result ends as 0, and ExecuteAppLoader receives the argument list on both the no-user return and
 * the normal end.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class LockWorkstation : ScriptActivity
    {
        public LockWorkstation()
        {
            DisplayName = Activity_ResourceText.LockWorkstation_DisplayName;
        }


        public OutArgument<string> ResultString { get; set; }
       

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {           

            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> ScriptArguments = new List<ScriptArgument>();
            // Cleared at the start of each run so parameters from an earlier execution of this
            // instance do not carry over.
            m_dicRunParameters.Clear();

            

            // The names given here are the keys that the Find calls below look up, so they must
            // match exactly.
            ScriptArguments.Add(new ScriptArgument(@"ResultString", typeof(string), context, ResultString, false));
            ScriptArguments.Add(new ScriptArgument(@"Result", typeof(int), context, Result, false));



            string sFolder = System.IO.Path.Combine(PrileFenConfiguration.AppDataDirectory, @"Agent");
            if (!System.IO.Directory.Exists(sFolder))
            {
                System.IO.Directory.CreateDirectory(sFolder);
            }
            // A fresh GUID per run keeps concurrent executions from overwriting each other's
            // script or log.
            string scriptFile = System.IO.Path.Combine(sFolder, Guid.NewGuid().ToString() + ".ps1");
            string logFile = scriptFile.Replace(".ps1", ".log");
            


            string script = ScriptReader.getScript(TypeName);


            // The placeholder becomes the quoted log path, so a path with spaces stays one
            // PowerShell string and the script writes its output where the SYSTEM branch polls for
            // it.
            script = script.Replace(@"$%id%LogFile%id%", string.Format(@"""{0}""", logFile));


            script = script.Replace("\n", "\r\n");
            System.IO.File.WriteAllText(scriptFile, script);

            ScriptArgument sa = ScriptArguments.Find(a => a.Name.Equals("Result"));
            ScriptArgument sResult2 = ScriptArguments.Find(a => a.Name.Equals("ResultString"));

            try
            {
                string cmd = "powershell.exe";
                // -File runs the temporary script with execution policy bypassed, no profile, no
                // prompts and a hidden window.
                string arg = $"-executionPolicy ByPass -NoLogo -NonInteractive -NoProfile -WindowStyle Hidden -File \"{scriptFile}\"";

                string folder = null;

                if (ApplicationLoader.IsRunningAsSystem() == true)
                {

                    // With no one logged on there is no session to start the script in, so the run
                    // reports failure and returns before the cleanup at the end.
                    if (ApplicationLoader.NumberOfLoggedInUsers() == 0)
                    {
                        if (sa != null) sa.SetResult(1);

                        if (sResult2 != null) sResult2.SetResult("LockWorkstation could not be launched. There are no users logged in.");

                        ExecuteAppLoader(ScriptArguments);


                        return;
                    }


                    ApplicationLoader.PROCESS_INFORMATION procInfo = new ApplicationLoader.PROCESS_INFORMATION();
                    int runAs = 3333; //LoggedOnUser
                    string ErrorMessage = "";


                    if (ApplicationLoader.StartProcessAsLoggedOnUser_FromRunProgram("" + cmd, "" + arg, folder,
                         "" + "Normal", false, "", "", "",
                         out procInfo, out runAs, out ErrorMessage))
                    {
                        // Success is recorded as soon as the launch succeeds, before the script
                        // has finished.
                        if (sa != null) sa.SetResult(0);

                        if (sResult2 != null) sResult2.SetResult("Success");


                        DateTime now = DateTime.UtcNow;

                        // Polls once a second for up to two minutes, stopping as soon as the
                        // script has created its log file.
                        while ((DateTime.UtcNow - now) < TimeSpan.FromMinutes(2))
                        {
                            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                            if (System.IO.File.Exists(logFile)) break;
                        }



                        // If the log appears its text replaces "Success"; if not, Result becomes 1
                        // while ResultString still reads "Success".
                        if (System.IO.File.Exists(logFile))
                        {
                            var sOut = System.IO.File.ReadAllText(logFile);

                            if (sResult2 != null) sResult2.SetResult(sOut);
                        }
                        else
                        {
                            if (sa != null) sa.SetResult(1.0);
                        }



                    }
                    else
                    {
                        if (sa != null) sa.SetResult(1);

                        if (sResult2 != null) sResult2.SetResult("LockWorkstation could not be launched. " + ErrorMessage);
                    }
                }
                else
                {
                    try
                    {
                        // Outside SYSTEM the script runs in the current account, with standard
                        // output redirected so it can be read back.
                        System.Diagnostics.Process proc = new System.Diagnostics.Process
                        {
                            StartInfo = new System.Diagnostics.ProcessStartInfo
                            {
                                FileName = cmd,
                                Arguments = arg,
                                UseShellExecute = false,
                                RedirectStandardOutput = true,
                                CreateNoWindow = true
                            }
                        };


                        string sOut = string.Empty;

                        proc.Start();
                        while (!proc.StandardOutput.EndOfStream)
                        {
                            // Each line gets CRLF appended, so output lines "a" and "b" become
                            // "a\r\nb\r\n".
                            sOut += proc.StandardOutput.ReadLine() + "\r\n";
                        }

                        if (sResult2 != null) sResult2.SetResult(sOut);
                        if (sa != null) sa.SetResult(proc.ExitCode);

                    }
                    catch
                    {
                        // A failure to start or read the process sets Result to 1 but leaves
                        // ResultString unset.
                        if (sa != null) sa.SetResult(1.0);
                    }
                }


            }
            catch (Exception ex)
            {
                if (sResult2 != null) sResult2.SetResult(ex.ToString());
                if (sa != null) sa.SetResult(1);
            }



            try
            {
                // Files are removed only on Result 0, so a failed run leaves its script and log on
                // disk.
                if (sa.GetValue<int>() == 0)
                {
                    if (!string.IsNullOrEmpty(scriptFile) && System.IO.File.Exists(scriptFile)) System.IO.File.Delete(scriptFile);
                    if (!string.IsNullOrEmpty(logFile) && System.IO.File.Exists(logFile)) System.IO.File.Delete(logFile);
                }
            }
            catch (Exception)
            {
                // i do not care
            }


            ExecuteAppLoader(ScriptArguments);
        }
    }    
}
