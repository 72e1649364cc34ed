/*
 * Static, process-wide driver that runs a policy's scripts one at a time in one interactive
 * session. Initialize must run first: it checks elevation, stores the credentials and host, resets
 * per-session state and builds the start parameters from the policy file. Each Run caches
 * CurrentObj's arguments, creates the pipeline with credentials on the first run and reuses it
 * afterwards, writes the results back into the cache and raises the results event. Pipeline
 * exceptions are logged and sent to the exception event instead of propagating. GetResult and
 * ResolveParameterValue let later scripts read earlier outputs from the cache, and End closes the
 * runspace.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Management.Automation;
using log4net;
using PolicyExecutionEngine;
using System.Management.Automation.Host;

namespace PolicyExecutor
{
    public static class InteractiveProxy
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public enum OutputStyle { NONE, FILE, UPLOAD };

        /// <summary>
        /// Run raises this with "BLACK" and the formatted result string, through SynchResultsReady.
        /// </summary>
        public delegate void ResultsReadyDelegate(string strTextColor, string data);
        public static event ResultsReadyDelegate OnResultsReady;

        /// <summary>
        /// Bound to SynchResultsReady by Initialize; until then DisplayMessage does nothing, and
        /// Run needs it to be set.
        /// </summary>
        private static ResultsReadyDelegate synchResultsReady;


        public delegate void ExceptionReadyDelegate(object o);
        public static event ExceptionReadyDelegate OnException;

        /// <summary>
        /// Bound by Initialize; DisplayException passes only a message string, while Run passes the
        /// exception object itself.
        /// </summary>
        private static ExceptionReadyDelegate synchHandleException;

        /// <summary>
        /// Keys are "_" + unique string + "_" + argument name, and the values are the
        /// ScriptArgument objects themselves, so results set by addResultsToCache are what
        /// GetResult later finds. Only Initialize clears it.
        /// </summary>
        private static Dictionary<string, ScriptArgument> argCache = new Dictionary<string, ScriptArgument>();

        public static ScriptObject CurrentObj { get; set; }
        public static string Logger { get; set; }
        /// <summary>
        /// the parameters object for the start script
        /// here for quick access
        /// </summary>
        public static Parameters StartObjParameters { get; set; }

        static bool m_binit = false;
        /// <summary>
        /// Stays true until a first Run creates the pipeline successfully; Initialize sets it again
        /// so a new session builds a new pipeline.
        /// </summary>
        static bool bFirst = true;
        /// <summary>
        /// Set only for the length of Run(dicParms, bool); when true, the impersonation check and
        /// the per-run Impersonate call are skipped.
        /// </summary>
        private static bool EmbeddedCreds = false;
        public static bool IsInitialized { get { return m_binit; } }
        public static string UserName { get; set; }
        public static string Pwd { get; set; }
        public static string Domain { get; set; }
        public static bool RunAsCurrentLoggedOnUser { get; set; }
        public static ExecutionEngineEnums.RunspaceType RunspaceType { get; set; }
        public static PolicyExecutionEngine.IResultsHandler ResultsHandler { get; set; }
        public static PolicyResults PolicyResultsHandler { get; set; }
        public static PSHost myHost = null;
        public static PSHostUserInterface UI { get; set; }

        /// <summary>
        /// Throws before any state changes if the policy needs elevation and the user cannot
        /// impersonate. Otherwise it clears the argument cache, resets run-as and runspace type to
        /// defaults, ends any current impersonation and sets bFirst.
        /// </summary>
        public static void Initialize(string strAmpFile, string strUserName, string strPwd, string strDomain, PSHost psHost)
        {
            if (PolicyHelper.PolicyRequiresElevation(strAmpFile))
            {
                if (!Impersonator.CanUserImpersonate())
                {
                    throw new PolicyExecutorExceptions.PolicyRequiresImpersonationException("This policy requires impersonation");
                }
            }

            argCache.Clear();
            myHost = psHost;

            RunAsCurrentLoggedOnUser = false;
            RunspaceType = ExecutionEngineEnums.RunspaceType.rtNone;
            UserName = strUserName;
            Pwd = strPwd;
            Domain = strDomain;
            PipelineEngine.EndImpersonatation();
            m_binit = true;
            bFirst = true;

            // Replaces any earlier start parameters, unlike AddStartParameters, which keeps the
            // existing object and creates one only when none exists.
            StartObjParameters = new Parameters();
            StartObjParameters.SetStartObjectParms(strAmpFile);
            // Binding the delegates here makes DisplayMessage, DisplayException and Run depend on
            // Initialize having run.
            synchResultsReady = new ResultsReadyDelegate(SynchResultsReady);
            synchHandleException = new ExceptionReadyDelegate(SynchExceptionReady);
        }
        public static void AddStartParameters(string strAmpFile)
        {
            if (StartObjParameters == null)
            {
                StartObjParameters = new Parameters();   
            }

            StartObjParameters.SetStartObjectParms(strAmpFile);
        }

        public static void SynchResultsReady( string strColor, string data)
        {
            if (OnResultsReady != null)
            {
                OnResultsReady(strColor, data);
            }
        }
        public static void SynchExceptionReady( object data)
        {
            if (OnException != null)
            {
                OnException(data);
            }
        }
        public static void DisplayMessage( string strTextColor, string strMessage)
        {
            if (synchResultsReady != null)
            {
                synchResultsReady(strTextColor, strMessage);
            }
        }
       
        public static void DisplayException( string strMessage)
        {
            if (synchHandleException != null)
            {
                synchHandleException(strMessage);
            }
        }
        /// <summary>
        /// Used only for the first run of a session. A named user needs impersonation rights unless
        /// embedded credentials are in use. This check throws before the try, so its exception
        /// reaches Run unwrapped.
        /// </summary>
        static void PipelineCredentialsCreate(string strScript, string strUnique, ref List<ScriptArgument> outArgs)
        {
            if (!string.IsNullOrEmpty(UserName) && !EmbeddedCreds)
            {
                if (!Impersonator.CanUserImpersonate())
                {
                    throw new PolicyExecutorExceptions.UserCannotImpersonateException("The current user is unable to impersonate");
                }
            }
            try
            {
                PipelineEngine.Execute(strScript, CurrentObj.UniqueString, ref outArgs, myHost, UserName, Domain, Pwd, EmbeddedCreds, RunAsCurrentLoggedOnUser, RunspaceType);
            }
            catch (PolicyExecutionEngine.ImpersonatorFailedException ex)
            {
                // Wrapped so that Run's ImpersonationFailedException catch handles it.
                throw new PolicyExecutorExceptions.ImpersonationFailedException("Alternate credentials failed", ex);
            }
            catch (Exception ex)
            {
                // Every other failure becomes a plain Exception that keeps only the message, so
                // Run logs it under its generic catch.
                throw new Exception("LogOn User failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Executes the script with embedded credentials.
        /// </summary>
        /// <param name="dicParms"></param>
        public static void Run(Dictionary<string, object> dicParms, bool bEmbeddedCreds)
        {
            // The flag is set only for the duration of this call.
            InteractiveProxy.EmbeddedCreds = bEmbeddedCreds;
            try
            {
                Run(dicParms);
            }
            finally
            {
                // The finally resets the flag even when Run throws, for example on a duplicate
                // argument in addArgs.
                InteractiveProxy.EmbeddedCreds = false;
            }
        }
        /// <summary>
        /// Executes the script, optionally as the currently logged on user.
        /// </summary>
        /// <param name="dicParms"></param>
        public static void RunAsLoggedOnUser(Dictionary<string, object> dicParms, bool bRunAsCurrentLoggedOnUser)
        {
            // Unlike the embedded-credentials overload, this flag stays set for later runs until
            // it is changed or Initialize resets it.
            InteractiveProxy.RunAsCurrentLoggedOnUser = bRunAsCurrentLoggedOnUser;
            Run(dicParms);
        }
        /// <summary>
        /// Executes the script with a given configuration of runspace
        /// </summary>
        /// <param name="dicParms"></param>
        public static void RunWithConfiguration(Dictionary<string, object> dicParms, ExecutionEngineEnums.RunspaceType rsType)
        {
            // RunspaceType is read only when the first Run creates the pipeline, so setting it on
            // a later run has no effect here.
            InteractiveProxy.RunspaceType = rsType;
            Run(dicParms);
        }
        public static void Run(Dictionary<string, object> dicParms)
        {
            log.InfoFormat("Executing Run with {0} params.", dicParms == null ? "0" : dicParms.Count.ToString());

            // This runs before the try, so a duplicate-argument exception goes to the caller
            // rather than to OnException, and impersonation is not ended for it.
            addArgs();

            ResultsHandler.Clear();
            // The Logger script's parameters are substituted and kept in Logger, then the same
            // LogObject takes the object's script to substitute log statements.
            var logObj = new LogObject(CurrentObj.TypeName, ScriptReader.getScript("Logger"), "", "", "");

            logObj.SubstituteParameters();
            Logger = logObj.LogScript;
            logObj.Script = CurrentObj.Script;
            logObj.SubstituteLogStatements();
            // NUL characters in the script become spaces.
            string strScript = logObj.Script.Replace('\0', ' ');

            // Starts as the object's own argument list; it is passed by ref, so the engine may
            // hand back a different list.
            List<ScriptArgument> newArgs = CurrentObj.Arguments;
            string errorMessage = string.Empty;

            try
            {
                if (bFirst)
                {
                    //Create Initial Pipeline, will prompt for credentials, if not entered in start dialog
                    PipelineCredentialsCreate(strScript, CurrentObj.UniqueString, ref newArgs);
                    // Reached only after creation succeeds, so a failed first run tries full
                    // creation again next time.
                    bFirst = false;
                }
                else
                {
                    //the embedded creds method DOES impersonate as the user (but only in the dialog, no PowerShell commandlets can be executed)
                    if (!EmbeddedCreds)
                    {
                        // Each run ends impersonation at its end, so later runs impersonate again
                        // here.
                        PipelineEngine.Impersonate(UserName, Domain, Pwd, RunAsCurrentLoggedOnUser);
                    }
                    //Since the pipeline persists credentials, we don't need to prompt for them again
                    // passes dictionary of input params for input only
                    if (dicParms.Count() > 0)
                    {
                        PipelineEngine.ExecuteSubsequent(strScript, CurrentObj.UniqueString, ref newArgs, dicParms, ref errorMessage);
                    }
                    else
                    {
                        PipelineEngine.ExecuteSubsequent(strScript, CurrentObj.UniqueString, ref newArgs);
                    }
                }
                // Copies each returned result onto its cached argument so GetResult can find it by
                // the argument's value.
                addResultsToCache(newArgs, CurrentObj.UniqueString);
                ResultsHandler.OutputObjectResults(CurrentObj);
                PolicyResultsHandler.Add(new ResultObject(CurrentObj));
                synchResultsReady("BLACK", ResultsHandler.ResultString.ToString());
            }
            catch (PolicyExecutorExceptions.PolicyRequiresImpersonationException ex)
            {
                log.Error("Run::PolicyRequiresImpersonationException", ex);

                synchHandleException(ex);
            }
            catch (PolicyExecutorExceptions.UserCannotImpersonateException ex)
            {
                log.Error("Run::UserCannotImpersonateException", ex);
                synchHandleException(ex);
            }
            catch (PolicyExecutorExceptions.ImpersonationFailedException ex)
            {
                log.Error("Run::ImpersonationFailedException", ex);
                synchHandleException(ex);
            }
            catch (Exception ex)
            {
                log.Error("Run::Exception", ex);

                synchHandleException(ex);
            }
            // Runs after success and after every caught exception, so impersonation does not
            // outlast a run.
            PipelineEngine.EndImpersonatation();

        }
        /// <summary>
        /// Outputs CurrentObj's current results without running any script or touching the argument
        /// cache.
        /// </summary>
        public static void RunNoPipe(Dictionary<string, object> dicParms)
        {
            ResultsHandler.Clear();

            ResultsHandler.OutputObjectResults(CurrentObj);
            synchResultsReady("BLACK", ResultsHandler.ResultString.ToString());
            PipelineEngine.EndImpersonatation();

        }
        /// <summary>
        /// Matches on the argument's Value (the name it is linked by), not on the cache key, and
        /// the first match wins. A double or int result is converted with Convert.ToString, and any
        /// other result is cast to string. Example: an argument with Value "[Drive]" and Result 3
        /// gives "3"; no match or a null result gives an empty string.
        /// </summary>
        public static string GetResult(string strName)
        {
            foreach (var o in argCache.Values)
            {
                if (string.Compare((string)o.Value, strName) == 0)
                {
                    if (o.Result == null)
                    {
                        return string.Empty;
                    }
                    if (typeof(double) ==o.Result.GetType())
                    {
                        return Convert.ToString(o.Result);
                    }
                    else if (typeof(int) == o.Result.GetType())
                    {
                        return Convert.ToString(o.Result);
                    }
                    else
                    {
                        return (string)o.Result;
                    }
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns the raw result of the first match; an empty string also means no match, so it
        /// cannot be told apart from an empty string result.
        /// </summary>
        public static Object GetResultObject(string strName)
        {
            foreach (var o in argCache.Values)
            {
                if (string.Compare((string)o.Value, strName) == 0)
                {
                    return o.Result;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Looks first in the cache with the name as given, then in the start parameters with
        /// leading and trailing brackets trimmed, and otherwise returns the name itself. Example:
        /// "[Server]" with no cached result and a start parameter Server = "web1" gives "web1"; an
        /// unknown "[X]" comes back as "[X]".
        /// </summary>
        public static string ResolveParameterValue(string strParmName)
        {
            if (!string.IsNullOrEmpty(GetResult(strParmName)))
            {
                return GetResult(strParmName);
            }
            if (StartObjParameters.ContainsParameter(strParmName.Trim(new char[] { '[', ']' })))
            {
                return StartObjParameters.Value(strParmName.Trim( new char[] {'[', ']'}));
            }

            return strParmName;
        }

        #region privateMembers
        /// <summary>
        /// Add the arguments to the dictionary with '_' at the 
        /// beginning and end so it cannot be known to the user
        /// If we get to fancy, we can use some reserved names
        /// _nameOfScript_nameOfValue
        /// </summary>
        private static void addArgs()
        {
            // Keys are removed only by Initialize, so running the same object again (same unique
            // string and argument names) in one session throws here.
            foreach (ScriptArgument arg in CurrentObj.Arguments)
            {
                if (!argCache.ContainsKey("_" + CurrentObj.UniqueString + "_" + arg.Name))
                {
                    argCache.Add("_" + CurrentObj.UniqueString + "_" + arg.Name, arg);
                }
                else
                {
                    throw new Exception("Duplicate argument in interactive policy");
                }
            }
        }
        private static void addResultsToCache(List<ScriptArgument> resultArgs, string strUnique)
        {
            foreach (ScriptArgument arg in resultArgs)
            {
                // Every argument the engine returns must already be cached under CurrentObj's
                // unique string, or the run throws.
                if (argCache.ContainsKey("_" + CurrentObj.UniqueString + "_" + arg.Name))
                {
                    argCache["_" + strUnique + "_" + arg.Name].Result = arg.Result;
                }
                else
                {
                    throw new Exception("Can find argument in interactive policy : _" + CurrentObj.UniqueString + "_" + arg.Name);
                }
            }

        }
        /// <summary>
        /// Replaces each argument value that equals a cached argument's value with that cached
        /// argument's result.
        /// </summary>
        private static void resolveLinkedParameters()
        {
            foreach (var arg in CurrentObj.Arguments)
            {
                foreach (var o in argCache.Values)
                {
                    if (string.Compare((string)o.Value, (string)arg.Value) == 0)
                    {
                        arg.Value = o.Result;
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Does nothing before start parameters exist.
        /// </summary>
        public static void SetPolicyGUID(string PolicyGUID)
        {
            if (StartObjParameters != null)
            {
                StartObjParameters.PolicyGUID = PolicyGUID;
            }
        }

        /// <summary>
        /// Closes the interactive runspace first. The output name comes from the OutputFileName
        /// start parameter, or a new GUID if that is empty. Only FILE writes anything here; NONE
        /// and UPLOAD do not.
        /// </summary>
        public static void End(string strPolicyInstID, OutputStyle ops)
        {
            log.Info("End");

            PipelineEngine.CloseInteractiveRunspace();

            string strResults = string.Empty;
            string strOut = string.Empty;
            strOut = StartObjParameters.Value("OutputFileName");
            if (string.IsNullOrEmpty(strOut))
            {
                strOut = Guid.NewGuid().ToString();
            }
            log.Info("Xml output: " + FileUtils.LogPath + " filename: " + strOut);
            if (ops == OutputStyle.FILE)
            {
                // Example: "report" becomes "report.xml", while "report.txt" is kept as it is.
                if (string.IsNullOrEmpty(Path.GetExtension(strOut)))
                {
                    strOut += ".xml";
                }
                FileUtils.WriteFile(FileUtils.LogPath, strOut, strResults);
            }
        }
    }
}
