/*
 * Runs PowerShell scripts in one static interactive runspace that all calls share, alongside a
 * static Impersonator and the current PowerShell object. Execute has to come first: it sets the
 * host, opens the runspace (loading Exchange modules for rtExchange), optionally impersonates and
 * runs the first script. ExecuteSubsequent reuses that runspace and returns early when there is
 * none. Scripts pass results back through session variables named "_" + unique + "_" + argument
 * name, which are copied into the ScriptArgument list after each run. A failure undoes
 * impersonation, writes the formatted error to the host and closes the runspace, so later
 * ExecuteSubsequent calls do nothing until Execute runs again.
 */
namespace PolicyExecutionEngine
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using global::PolicyExecutor;
    using System.Management.Automation.Host;
    using PolicyExecutionEngine.ExtensionMethods;
    public class PipelineEngine
    {
        private Pipeline pipeline = null;
        private Runspace r = null;

        public Pipeline Pipeline
        {
            get { return pipeline; }
        }

        public PipelineEngine()
        {

        }
        
        public Runspace RSpace
        {
            get { return r; }
        }


        /// <summary>
        /// Set only by Execute; ReportException writes errors through its UI.
        /// </summary>
        private static PSHost psHost;
        /// <summary>
        /// Created by the two-argument ExecuteImpl and reused by the four-argument one, which swaps
        /// in its own commands; ReportException and CloseInteractiveRunspace dispose it and set it
        /// to null.
        /// </summary>
        static PowerShell currentPowerShell;
        static Runspace interactiveRSpace = null;

        /// <summary>
        /// Closes the interactive runspace
        /// </summary>
        public static void CloseInteractiveRunspace()
        {
            // The runspace is closed and released only when it is Opened; in any other state the
            // reference is kept.
            if (null != interactiveRSpace && RunspaceState.Opened == interactiveRSpace.RunspaceStateInfo.State)
            {
                interactiveRSpace.Close();
                interactiveRSpace = null;
            }

            //close the current PowerShell as well
            if (null != currentPowerShell)
            {
                currentPowerShell.Dispose();
                currentPowerShell = null;
            }

            if (imp != null)
            {
                imp.UndoImpersonation();
                imp = null;
            }
        }
        
        public static Impersonator imp = null;
        /// <summary>
        /// Does nothing while an impersonation is already active. Otherwise it starts one only when
        /// a user name is given or the current-user flag is set, so an empty name with false leaves
        /// the process identity unchanged.
        /// </summary>
        public static void Impersonate(string strUserName, string strDomain, string strPwd, bool bUseCurrentLoggedOnUser)
        {
            //Impersonate Credentials.

            if (imp == null)
            {
                if (!string.IsNullOrEmpty(strUserName) || bUseCurrentLoggedOnUser)
                {
                    imp = new Impersonator();
                    imp.BeginImpersonation(strUserName, strDomain, strPwd, bUseCurrentLoggedOnUser);
                }
            }
        }


        /// <summary>
        /// Ends the shared impersonation, if any, and clears it so a later Impersonate call can
        /// start a new one.
        /// </summary>
        public static void EndImpersonatation()
        {
            if (imp != null)
            {
                imp.UndoImpersonation();
                imp = null;
            }
        }

        #region Unit test support methods

        /// <summary>
        /// Output is collected in one of two ways. If outArgs contains "OutPut_64", only that
        /// single variable is read and spread over the other arguments. Otherwise each argument
        /// reads its own variable. ImpersonatorFailedException reaches the caller with the runspace
        /// still open, while any other exception undoes impersonation, closes the runspace and is
        /// reported to the host.
        /// </summary>
        public static void Execute(string strScript, string strUnique, ref List<ScriptArgument> outArgs, PSHost host, string strUserName, string strDomain, string strPwd, bool bEmbeddedCreds, bool bRunAsCurrentLoggedOnUser, ExecutionEngineEnums.RunspaceType rsType)
        {
            psHost = host;
            try
            {
                //Create the runspace configuration
                InitialSessionState rsConfig = InitializeRunspace(rsType);

                interactiveRSpace = RunspaceFactory.CreateRunspace(host, rsConfig);
                interactiveRSpace.Open();

                // Impersonation starts after the runspace is opened, so the runspace is created
                // under the original identity.
                if (!bEmbeddedCreds)
                {
                    Impersonate(strUserName, strDomain, strPwd, bRunAsCurrentLoggedOnUser);
                }

                ExecuteImpl(interactiveRSpace, strScript);

                ScriptArgument output64Arg = outArgs.Find(se => se.Name == "OutPut_64");
                if (null != output64Arg)
                {
                    try
                    {
                        object output64 = interactiveRSpace.SessionStateProxy.GetVariable("_" + strUnique + "_" + "OutPut_64");
                        if (null != output64)
                        {
                            Type t = output64.GetType();
                            output64Arg.type = t;
                            output64Arg.SetResult(output64);

                            // An array result is matched by position to the Out arguments,
                            // skipping OutPut_64 itself. For example, with Out arguments Counter
                            // and Result and an output of (@{a=1;b=2}, $null), Counter receives
                            // the two hashtable values and Result receives 1.
                            if (0 == string.Compare(output64Arg.type.Name, "Object[]"))
                            {
                                object[] results = (object[])output64;
                                // The index advances only for Out arguments. With more Out
                                // arguments than array elements, the indexer throws and the
                                // handler below leaves the remaining arguments unset.
                                int index = 0;

                                foreach (ScriptArgument argument in outArgs)
                                {
                                    if (0 == string.Compare(argument.Direction, "Out") &&
                                        0 != string.Compare("OutPut_64", argument.Name))
                                    {
                                        if (results[index] is System.Management.Automation.PSObject
                                        && (((System.Management.Automation.PSObject)(results[index])).BaseObject) is System.Collections.Hashtable)
                                        {
                                            var obu = ((System.Management.Automation.PSObject)(results[index])).BaseObject;
                                            var ht = (System.Collections.Hashtable)obu;


                                            // Values are copied in the hashtable's enumeration
                                            // order, which need not match the order the script
                                            // added them.
                                            var ram = new object[ht.Count];

                                            var wid = 0;
                                            foreach (var hu in ht.Values)
                                            {
                                                ram[wid] = hu;
                                                wid++;
                                            }

                                            argument.SetResult(ram);

                                        }
                                        else
                                        {
                                            //patch for winAgent backward compatibility
                                            if (0 == String.Compare("Result", argument.Name, true) && results[index] == null)
                                                //set to Value = 1 for success
                                                argument.SetResult(1);
                                            else
                                                argument.SetResult(results[index]);
                                        }
                                        index = index + 1;
                                    }
                                }
                            }
                            else if (0 == string.Compare(output64Arg.type.Name, "PSObject"))
                            {

                                // For a single PSObject, only Out arguments named exactly "Result"
                                // are set, and the value is converted to int.
                                foreach (ScriptArgument argument in outArgs)
                                {
                                    if (0 == string.Compare(argument.Direction, "Out") &&
                                         0 == string.Compare("Result", argument.Name))
                                    {
                                        if (((System.Management.Automation.PSObject)output64).BaseObject is Int32)
                                        {
                                            argument.SetResult((int)((System.Management.Automation.PSObject)output64).BaseObject);
                                        }
                                        else
                                        {
                                            // A non-Int32 base object is cast to string and
                                            // parsed. A non-string or non-numeric value throws,
                                            // and the handler below keeps only its message.
                                            argument.SetResult(int.Parse((string)((System.Management.Automation.PSObject)output64).BaseObject));
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        string error = e.Message;
                    }
                }
                else
                {
                    // Each argument is read on its own, and a failed read is ignored, so one
                    // failure does not stop the rest. A missing variable returns null and leaves
                    // the argument as it was.
                    foreach (ScriptArgument argument in outArgs)
                    {
                        try
                        {
                            object output = interactiveRSpace.SessionStateProxy.GetVariable("_" + strUnique + "_"  + argument.Name);

                            //Did we find an output variable of this name?
                            if (null != output)
                            {
                                Type t = output.GetType();
                                argument.type = t;
                                argument.SetResult(output);
                            }
                        }

                        catch (Exception)
                        {
                        }
                    }
                }

            }
            catch (ImpersonatorFailedException ife)
            {
                throw ife;
            }
            catch (Exception e)
            {
                if (imp != null)
                {
                    imp.UndoImpersonation();
                    imp = null;
                }

                CloseInteractiveRunspace();
                ReportException(e);
            }
        }

        /// <summary>
        /// Report an exception
        /// </summary>
        /// <param name="e"></param>
        private static void ReportException(Exception e)
        {
            // Turns the exception into an ErrorRecord, either the one it carries or a new wrapper.
            // It formats the record with "$input | out-string" in a fresh runspace and writes the
            // text to psHost, which must have been set by Execute.
            if (null != e)
            {
                object error;
                IContainsErrorRecord icer = e as IContainsErrorRecord;
                if (null != icer)
                {
                    error = icer.ErrorRecord;
                }
                else
                {
                    error = new ErrorRecord(e, "Host.ReportException", ErrorCategory.NotSpecified, null);
                }

                currentPowerShell = PowerShell.Create();

                // brings non-public stuff in scope
                currentPowerShell.Runspace = RunspaceFactory.CreateRunspace();
                currentPowerShell.Runspace.Open();

                try
                {
                    currentPowerShell.AddScript("$input").AddCommand("out-string");

                    // Do we have an $input?
                    Collection<PSObject> returnResults;
                    PSDataCollection<object> doIHaveInput = new PSDataCollection<object>();
                    doIHaveInput.Add(error);
                    doIHaveInput.Complete();

                    returnResults = currentPowerShell.Invoke(doIHaveInput);

                    if (returnResults.Count > 0)
                    {
                        string str = returnResults[0].BaseObject as string;
                        if (!String.IsNullOrEmpty(str))
                        {
                            // Out-string ends its text with a line break, and dropping the last
                            // two characters removes it before WriteErrorLine adds its own.
                            psHost.UI.WriteErrorLine(str.Substring(0, str.Length - 2));
                        }
                    }
                }
                finally
                {
                    currentPowerShell.Dispose();
                    currentPowerShell = null;
                }
            }
        }


        /// <summary>
        /// Runs a later script in the runspace Execute opened. The two-argument ExecuteImpl creates
        /// a new currentPowerShell for it. Output variables are read without a per-argument guard,
        /// so a failing read jumps to the handler, which reports the error and closes the runspace.
        /// </summary>
        public static void ExecuteSubsequent(string strScript, string strUnique, ref List<ScriptArgument> outArgs)
        {
            try
            {
                if (null == interactiveRSpace)
                {
                    return;
                }

                ExecuteImpl(interactiveRSpace, strScript);

                foreach (ScriptArgument argument in outArgs)
                {
                    object output = interactiveRSpace.SessionStateProxy.GetVariable("_" + strUnique + "_" + argument.Name);
                    if (null != output)
                    {
                        Type t = output.GetType();
                        PropertyInfo pi = t.GetProperty("Argument");
                        argument.type = t;
                        argument.SetResult(output);

                    }
                }
            }
            catch (Exception e)
            {
                if (imp != null)
                {
                    imp.UndoImpersonation();
                    imp = null;
                }

                ReportException(e);
                CloseInteractiveRunspace();
            }
        }

        #endregion

        /// <summary>
        /// Prepends a param() block that declares one mandatory pipeline parameter named "_" +
        /// unique + "_" + key for each dicParms key, then binds the values by those names in
        /// ExecuteImpl. For example, unique "A1" with keys Computer and MaxSample yields
        /// "param([Parameter(...)] $_A1_Computer,[Parameter(...)] $_A1_MaxSample)" followed by a
        /// line break. An empty dictionary leaves the script unchanged.
        /// </summary>
        public static void ExecuteSubsequent(string strScript, string strUnique, ref List<ScriptArgument> outArgs,
            Dictionary<string, object> dicParms, ref string strErrorMessage)
        {
            try
            {
                string PSScriptCommand = string.Empty;
                // In string.Format, "{0}" is replaced by the variable name and the "$" before it
                // stays, producing a PowerShell variable reference.
                PSScriptCommand = "param([Parameter(Position=0, Mandatory=$true, ValueFromPipeLine=$true)] ${0}";
                string PSScriptCommandAppend = ",[Parameter(Position=0, Mandatory=$true, ValueFromPipeLine=$true)] ${0}";

                bool bFirst = true;
                foreach (string paramName in dicParms.Keys)
                {
                    if (bFirst)
                    {
                        PSScriptCommand = string.Format(PSScriptCommand, "_" + strUnique + "_" + paramName);
                    }
                    else
                    {
                        PSScriptCommand += string.Format(PSScriptCommandAppend, "_" + strUnique + "_" + paramName);
                    }
                    bFirst = false;
                }

                // bFirst is still true only when dicParms was empty; in that case no param block
                // is added.
                if (!bFirst)
                {
                    PSScriptCommand += ")";
                    strScript = strScript.Insert(0, PSScriptCommand + System.Environment.NewLine);
                }

                // The param block is built before this check, so with no interactive runspace the
                // call returns without running anything.
                if (null == interactiveRSpace)
                {
                    return;
                }

                // Script failures here only fill strErrorMessage, so output variables are still
                // collected afterwards; a failure that ExecuteImpl has reported itself closed the
                // session, and there is nothing to collect.
                try
                {
                    ExecuteImpl(interactiveRSpace, strScript, strUnique, dicParms);
                }
                catch (Exception e)
                {
                    strErrorMessage = e.Message;
                }
                if (null == interactiveRSpace)
                {
                    return;
                }

                foreach (ScriptArgument argument in outArgs)
                {
                    object output = interactiveRSpace.SessionStateProxy.GetVariable("_" + strUnique + "_"  + argument.Name);
                    if (null != output)
                    {
                        Type t = output.GetType();
                        PropertyInfo pi = t.GetProperty("Argument");
                        argument.type = t;
                        argument.SetResult(output);

                    }
                }
            }
            catch (Exception e)
            {
                if (imp != null)
                {
                    imp.UndoImpersonation();
                    imp = null;
                }

                ReportException(e);
                CloseInteractiveRunspace();
            }
        }

        /// <summary>
        /// Wraps the whole script as a script Command and adds each dicParms value as a named
        /// parameter "_" + unique + "_" + key, matching the param block from ExecuteSubsequent. It
        /// runs on the existing currentPowerShell, so a two-argument ExecuteImpl must have created
        /// one first. Nothing from the pipeline output is returned; results travel through session
        /// variables.
        /// </summary>
        public static void ExecuteImpl(Runspace rspc, string strScript, string strUnique, 
            Dictionary<string, object> dicParms)
        {

            try
            {
                Command myCommand = new Command(strScript , true);
                foreach (string paramName in dicParms.Keys)
                {
                    myCommand.Parameters.Add("_" + strUnique + "_"  + paramName, dicParms[paramName]);
                }

                // Clearing first ensures the previously run script is not executed again along
                // with the new one.
                currentPowerShell.Commands.Clear();
                currentPowerShell.Commands.AddCommand(myCommand);

                // Merge the error stream into the output stream (PowerShell merges only into Output)
                currentPowerShell.Commands.Commands[0].MergeMyResults(PipelineResultTypes.Error, PipelineResultTypes.Output);

                currentPowerShell.Invoke();
            }
            catch (Exception e)
            {
                if (imp != null)
                {
                    imp.UndoImpersonation();
                    imp = null;
                }

                ReportException(e);
                CloseInteractiveRunspace();
            }
        }

        /// <summary>
        /// Creates the shared currentPowerShell on the given runspace and keeps it for later
        /// four-argument runs. Errors are merged into output, and out-default sends everything to
        /// the host.
        /// </summary>
        public static void ExecuteImpl(Runspace rspc, string strScript)
        {
            try
            {
                currentPowerShell = PowerShell.Create();

                // brings non-public stuff in scope
                currentPowerShell.Runspace = rspc;

                currentPowerShell.AddScript(strScript);
                currentPowerShell.AddCommand("out-default");

                // Merge the error stream into the output stream (PowerShell merges only into Output)
                currentPowerShell.Commands.Commands[0].MergeMyResults(PipelineResultTypes.Error, PipelineResultTypes.Output);
                
                currentPowerShell.Invoke();
            }
            catch (Exception e)
            {
                if (imp != null)
                {
                    imp.UndoImpersonation();
                    imp = null;
                }

                ReportException(e);
                CloseInteractiveRunspace();
            }
        }

        /// <summary>
        /// Closes the static shared runspace, so it affects every PipelineEngine user, not just
        /// this instance.
        /// </summary>
        public void Stop()
        {
            CloseInteractiveRunspace();
        }

        /// <summary>
        /// Reports NotStarted while no pipeline has been assigned.
        /// </summary>
        public PipelineState State
        {
            get
            {
                if (null != pipeline)
                    return pipeline.PipelineStateInfo.State;
                return PipelineState.NotStarted;
            }
        }

        private bool IsRunning
        {
            get { return (null != pipeline && pipeline.PipelineStateInfo.State == PipelineState.Running);}
        }

        /// <summary>
        /// Closes the instance runspace r, if one was assigned.
        /// </summary>
        public void Dispose()
        {
            r?.Close();
            r = null;
        }

        /// <summary>
        /// rtExchange gets the Exchange session state, and every other value, including rtScript
        /// and rtNone, gets the default one.
        /// </summary>
        private static InitialSessionState InitializeRunspace(ExecutionEngineEnums.RunspaceType rsType)
        {

            switch (rsType)
            {
                case ExecutionEngineEnums.RunspaceType.rtExchange:
                {
                    return InitializeExchangeRunspace();
                }
                case ExecutionEngineEnums.RunspaceType.rtScript:
                case ExecutionEngineEnums.RunspaceType.rtNone:
                default:
                {
                    return InitialSessionState.CreateDefault();
                }
            }
        }

        /// <summary>
        /// Tries the Admin module first. If the exception says "not installed" and not "because it
        /// is already added", it tries E2010 and throws a combined message if that also fails. Any
        /// other exception is dropped, and the default session state is returned with whatever was
        /// imported.
        /// </summary>
        private static InitialSessionState InitializeExchangeRunspace()
        {
            InitialSessionState rsConfig = InitialSessionState.CreateDefault();

            PSSnapInException e;
            try
            {
                e = null; rsConfig.ImportPSModule("Microsoft.Exchange.Management.PowerShell.Admin");
                if (null != e && !e.Message.Contains("because it is already added") && e.Message.Contains("not installed"))
                {
                    //We failed to load 2007 Exchange Admin snapin, try E2010
                    e = null; rsConfig.ImportPSModule("Microsoft.Exchange.Management.PowerShell.E2010");
                    if (null != e)
                    {
                        return (InitialSessionState.CreateDefault());
                    }
                }
            }
            catch (Exception exc)
            {
                if (!exc.Message.Contains("because it is already added") && exc.Message.Contains("not installed"))
                {
                    try
                    {
                        //We failed to load 2007 Exchange Admin snapin, try E2010
                        e = null; rsConfig.ImportPSModule("Microsoft.Exchange.Management.PowerShell.E2010");
                    }
                    catch (Exception exc_2)
                    {
                        throw new Exception(exc_2.Message + " : Failed to load 2007 and 2010 Exchange Administration Powershell tools");
                    }
                }
            }

            return rsConfig;
        }
    }
}
