/*
 * Runs a workflow step's PowerShell script as one step of a policy and collects its output
 * arguments. Subclasses call the validation helpers with NativeActivityMetadata to add validation
 * errors. The public entry points all follow one pattern. Most append the standard policy
 * arguments, then build m_ScriptObject, then hand off to Run, to RunNoPipe (which reports results
 * without running the script) or to a separate powershell.exe process. Run wraps the script with
 * logging statements. It executes the script in the shared runspace, reads back session variables
 * named "_<UniqueString>_<ArgumentName>", pushes them into the policy's linked outputs, records a
 * ResultObject and appends to the log. InitializeRuntime must be called before any run method. The
 * static first-run flag, log path and run settings are shared by every instance in the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Activities;
using System.Activities.Validation;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Security.Principal;
using Microsoft.VisualBasic.Activities;
using System.Reflection;
using System.IO;
using log4net;
using GVCommon;
using PolicyExecutionEngine;
using static PolicyExecutor.PolicyExecutorExceptions;

namespace PolicyExecutor
{
    /// <summary>
    /// Abstract base for policy steps. Each instance keeps its own PowerShell wrapper and
    /// impersonation state, but the static members below are shared across all of them.
    /// </summary>
    public abstract class ScriptActivity : NativeActivity<double>
    {
        #region Constats
        public const string IgnoreErrorsProperty = "IgnoreErrors";
        #endregion

        #region Local variables
        /// <summary>
        /// Backs ScriptDirectory, which reads this as "Unused" while it is null or empty.
        /// </summary>
        string m_strScriptDir;
        string m_strMoniker;
        bool m_IgnoreErrors;
        /// <summary>
        /// Holds the type name captured in LookupDisplayName before DisplayName is replaced with
        /// the repository's display text.
        /// </summary>
        string m_strTypeName;
        
        #region IN Variabels
        /// <summary>
        /// Set in the constructor to the full name of the assembly that defines ScriptActivity
        /// itself, not the derived type's assembly.
        /// </summary>
        InArgument<string> AssemblyNameValue;
        /// <summary>
        /// Backs IgnoreErrors. Each ResultObject this class records is created with this flag.
        /// </summary>
        bool IgnoreErrorsValue;
        #endregion
        #endregion

        private ScriptObject m_ScriptObject;
        public PSHost m_host;
        public Runspace m_runspace;
        /// <summary>
        /// Reused across ExecuteImpl calls. ReportException disposes it and sets it to null, so the
        /// next ExecuteImpl creates a new one and binds it to the runspace again.
        /// </summary>
        public PowerShell currentPowerShell;
        /// <summary>
        /// Cleared at the start of every run. Its ResultString is what gets displayed, stored in
        /// the ResultObject and written to the log.
        /// </summary>
        public IResultsHandler m_resultsHandler;
        public IScriptEvents m_scriptEvents;
        public Policy m_policy;
        /// <summary>
        /// Active impersonation, if any. revert undoes it and clears the field so that a later
        /// impersonate call starts fresh.
        /// </summary>
        public Impersonator m_imp;
        public PolicyResults m_policyResults;
        /// <summary>
        /// Optional schedule key. When it is null, PreviousScheduleStartTime and EventHarvestTime
        /// fall back to fixed defaults instead of querying ResultsStore.
        /// </summary>
        public Nullable<Guid> m_ScheduleID;

        /// <summary>
        /// Values linked in from other steps, filled by AddLinkedOjbect. On later runs each key
        /// becomes a script parameter named "_&lt;UniqueString&gt;_&lt;key&gt;".
        /// </summary>
        public Dictionary<string, object> m_dicRunParameters = new Dictionary<string, object>();

        #region local variables
        /// <summary>
        /// In a static initializer, GetCurrentMethod().DeclaringType is ScriptActivity, so all
        /// derived types log under this one logger.
        /// </summary>
        private static ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        protected object m_objForEachItem { get; set; }

        public bool m_bTextLinkChange { get; set; }

        /// <summary>
        /// Validation formats: {0} is the activity's DisplayName, {1} the argument name, and {2} in
        /// the lower-limit text is the limit.
        /// </summary>
        private static string VALIDATION_ERR = "{0}: Value for a required argument '{1}' was not supplied";
        private static string VALIDATION_INT_ERR = "{0}: Value for a required argument '{1}' must be a number";
        private static string VALIDATION_INVALID_ERR = "{0}: Value for argument '{1}' is not valid";
        private static string VALIDATION_INT_LOWER_LIMIT = "{0}: Value for argument '{1}' must be greater than {2}";

        /// <summary>
        /// Static, so the flag is shared by every activity in the process. While it is true, the
        /// next Run takes the first-run path (schedule start time and PipelineCredentialsCreate).
        /// Run clears it afterward, and InitializeRuntime overwrites it with its bFirst argument.
        /// </summary>
        private static bool m_bFirst = true;
        /// <summary>
        /// Only read in this class, where it is passed to Execute. Nothing here assigns it after
        /// initialization.
        /// </summary>
        private static bool EmbeddedCreds = false;
        #endregion



        #region constructor
        /// <summary>
        /// Each instance gets a fresh GUID Moniker, which keeps linked-output keys
        /// "&lt;Moniker&gt;.&lt;Argument&gt;" distinct between two steps of the same type.
        /// </summary>
        public ScriptActivity()
            : base()
        {
            Moniker = Guid.NewGuid().ToString();
            this.Constraints.Add(LimitParentCountConstraint.GetConstraint());
            // At this point DisplayName still holds the workflow default (the activity's type
            // name), which LookupDisplayName relies on.
            LookupDisplayName();
            // The string converts implicitly to an InArgument<string> holding a literal value.
            AssemblyNameValue = typeof(ScriptActivity).Assembly.FullName;
            IgnoreErrorsValue = false;
        }
        #endregion

        /// <summary>
        /// Order matters here: TypeName must copy DisplayName before DisplayName is overwritten, or
        /// the type name would be lost. If the repository file is missing, DisplayName keeps the
        /// type name. Any other exception from the lookup propagates to the constructor.
        /// </summary>
        protected void LookupDisplayName()
        {
            this.TypeName = this.DisplayName;
            try
            {
                this.DisplayName = XmlScriptRepository.DisplayName(this.TypeName);
            }
            catch (FileNotFoundException) { }
        }

        #region validation checks
        /// <summary>
        /// A null, empty or whitespace-only value gets the "not supplied" error, worded with this
        /// activity's DisplayName.
        /// </summary>
        protected void ValidateRequiredString(NativeActivityMetadata metadata, string ArgumentName, string DisplayArgument)
        {
            if (string.IsNullOrEmpty(DisplayArgument) || string.IsNullOrWhiteSpace(DisplayArgument))
                AddValidationError(metadata, ArgumentName);
        }

        /// <summary>
        /// A missing value adds the "not supplied" error but does not stop there. If the argument
        /// is linked to another step, the format check is skipped because its value is only known
        /// at run time. Otherwise the email format check still runs, so an empty unlinked value
        /// also goes through IsValidEmail.
        /// </summary>
        protected void ValidateRequiredEmailAddress(NativeActivityMetadata metadata, string ArgumentName, string DisplayArgument, InArgument<string> argument)
        {
            if (string.IsNullOrEmpty(DisplayArgument) || string.IsNullOrWhiteSpace(DisplayArgument))
                AddValidationError(metadata, ArgumentName);

            if (ArgumentUtil.IsInArgumentLinked<string>(argument))
                return;

            if (!StringUtils.IsValidEmail(DisplayArgument))
                AddValidationCustomError(metadata, ArgumentName, "{0}: Value for a required argument '{1}' is not a valid email address.");
        }

        /// <summary>
        /// Same flow as the email check: a blank value gets the required error, a linked argument
        /// skips the format test, and otherwise StringUtils.IsDriveLetter decides.
        /// </summary>
        protected void ValidateRequiredDriveLetter(NativeActivityMetadata metadata, string ArgumentName, string DisplayArgument, InArgument<string> argument)
        {
            if (string.IsNullOrEmpty(DisplayArgument) || string.IsNullOrWhiteSpace(DisplayArgument))
                AddValidationError(metadata, ArgumentName);

            if (ArgumentUtil.IsInArgumentLinked<string>(argument))
                return;

            if (!StringUtils.IsDriveLetter(DisplayArgument))
                AddValidationCustomError(metadata, ArgumentName, "{0}: Value for a required argument '{1}' is not a valid Windows drive letter.");
        }

        /// <summary>
        /// Blank values get only the required error, and linked arguments return before any format
        /// checks. Otherwise the text must split on '-' or ':' into exactly six pieces. For
        /// example, "00-1A-2B-3C-4D-5E" gives six pieces and reaches the hex test as
        /// "001A2B3C4D5E", while "001A2B3C4D5E" alone gives one piece and gets the "not a MAC
        /// Address" error.
        /// </summary>
        protected void ValidateMACAddress(NativeActivityMetadata metadata, string ArgumentName, string DisplayArgument, InArgument<string> argument)
        {
            if (string.IsNullOrEmpty(DisplayArgument) || string.IsNullOrWhiteSpace(DisplayArgument))
                AddValidationError(metadata, ArgumentName);
            else
            {
                if (ArgumentUtil.IsInArgumentLinked<string>(argument))
                    return;

                string str = DisplayArgument;

                if (!string.IsNullOrEmpty(str))
                {
                    // Both separators are split together, so a mix such as "00:1A-2B:3C-4D:5E"
                    // also yields six pieces. Only the count is tested here; the digits themselves
                    // are tested after the separators are removed.
                    string[] strArray = str.Split(new char[] { '-', ':' });
                    if (strArray.Count() == 6)
                    {
                        str = str.Replace("-", "");
                        str = str.Replace(":", "");
                        // The original text is passed for the blank check and the separator-free
                        // text for the hex pattern.
                        ValidateRequiredHexString(metadata, ArgumentName, DisplayArgument, str);
                    }
                    else
                        AddValidationCustomError(metadata, ArgumentName, "{0}: Value for a required argument '{1}' is not a MAC Address");
                    
                }
                else
                    AddValidationError(metadata, ArgumentName);
            }
        }

        /// <summary>
        /// DisplayArgument decides whether the value is present, but strHexString is the text
        /// matched. The pattern requires one or more hex digits from the start to the end, where \Z
        /// also permits a single trailing newline. For example, "0aF9" passes, and "0aG9" or ""
        /// gets the "invalid values" error.
        /// </summary>
        protected void ValidateRequiredHexString(NativeActivityMetadata metadata, string ArgumentName, string DisplayArgument, string strHexString)
        {
            if (string.IsNullOrEmpty(DisplayArgument) || string.IsNullOrWhiteSpace(DisplayArgument))
                AddValidationError(metadata, ArgumentName);
            else
            {
                //hex testing
                if(!Regex.IsMatch(strHexString, @"\A\b[0-9a-fA-F]+\b\Z"))
                {
                    AddValidationCustomError(metadata, ArgumentName, "{0}: Value for a required argument '{1}' has invalid values");
                }
            }
            
        }

        /// <summary>
        /// An expression typed VisualBasicValue&lt;double&gt; or VisualBasicValue&lt;int&gt; is
        /// evaluated at run time, so there is no text to check here. Any other expression type, or
        /// a null argument, falls through to the string check.
        /// </summary>
        protected void ValidateRequiredNumber(NativeActivityMetadata metadata, string ArgumentName, string strDisplayArgument, Argument argument)
        {
            if (argument != null)
            {
                if (argument.Expression != null && (argument.Expression.GetType().Equals(typeof(VisualBasicValue<double>)) ||
                    argument.Expression.GetType().Equals(typeof(VisualBasicValue<int>))))
                {
                    return;
                }
            }
            ValidateRequiredNumber(metadata, ArgumentName, strDisplayArgument);
        }

        /// <summary>
        /// For an optional number, only a VisualBasicValue&lt;double?&gt; expression skips the
        /// check. A blank value is accepted. Anything else must parse as a double, or it gets the
        /// "not valid" message rather than the "must be a number" one.
        /// </summary>
        protected void ValidateNotRequiredNumber(NativeActivityMetadata metadata, string ArgumentName, string strDisplayArgument, Argument argument)
        {
            if (argument != null)
            {
                if (argument.Expression != null && argument.Expression.GetType().Equals(typeof(VisualBasicValue<Nullable<double>>)))
                {
                    return;
                }
            }

            if (string.IsNullOrWhiteSpace(strDisplayArgument))
                return;

            double dDisplayArgument = 0;
            if (!Double.TryParse(strDisplayArgument, out dDisplayArgument))
                AddValidationInvalidError(metadata, ArgumentName);
        }

        /// <summary>
        /// Double.TryParse uses the current culture with thousands separators allowed. For example,
        /// under en-US "1,000" parses as 1000 and passes, while "abc" gets the number error.
        /// </summary>
        protected void ValidateRequiredNumber(NativeActivityMetadata metadata, string ArgumentName, string strDisplayArgument)
        {
            if (string.IsNullOrEmpty(strDisplayArgument) || string.IsNullOrWhiteSpace(strDisplayArgument))
                AddValidationError(metadata, ArgumentName);
            else
            {
                double dDisplayArgument = 0;
                if (!Double.TryParse(strDisplayArgument, out dDisplayArgument))
                    AddValidationError_Number(metadata, ArgumentName);
            }
        }

        /// <summary>
        /// Uses the same expression gate as ValidateRequiredNumber before applying the lower-limit
        /// check.
        /// </summary>
        protected void ValidateRequiredNumberGreaterThanValue(NativeActivityMetadata metadata, string ArgumentName, string strDisplayArgument, Argument argument, int lowerLimit)
        {
            if (argument != null)
            {
                if (argument.Expression != null && (argument.Expression.GetType().Equals(typeof(VisualBasicValue<double>)) ||
                    argument.Expression.GetType().Equals(typeof(VisualBasicValue<int>))))
                {
                    return;
                }
            }
            ValidateRequiredNumberGreaterThanValue(metadata, ArgumentName, strDisplayArgument, lowerLimit);
        }

        /// <summary>
        /// On a failed parse, TryParse leaves the value at 0, and the limit test below still runs
        /// on that 0. For example, with lowerLimit 1, "abc" adds both the number error and the
        /// limit error.
        /// </summary>
        protected void ValidateRequiredNumberGreaterThanValue(NativeActivityMetadata metadata, string ArgumentName, string strDisplayArgument, int lowerLimit)
        {
            if (string.IsNullOrEmpty(strDisplayArgument) || string.IsNullOrWhiteSpace(strDisplayArgument))
                AddValidationError(metadata, ArgumentName);
            else
            {
                double dDisplayArgument = 0;
                if (!Double.TryParse(strDisplayArgument, out dDisplayArgument))
                    AddValidationError_Number(metadata, ArgumentName);

                // Only values strictly below the limit fail. With lowerLimit 5, "5" is accepted
                // and "4.9" is rejected, even though the message says "greater than".
                if (dDisplayArgument < lowerLimit)
                    metadata.AddValidationError(new ValidationError(string.Format(VALIDATION_INT_LOWER_LIMIT, this.DisplayName, ArgumentName, lowerLimit)));
            }
        }

        /// <summary>
        /// A DateTime argument linked to another step is not parsed. Otherwise DateTime.TryParse
        /// with the current culture decides, and a failure reuses the "not supplied" message.
        /// </summary>
        protected void ValidateRequiredDate(NativeActivityMetadata metadata, string ArgumentName, string strDisplayArgument, InArgument Arg)
        {
            if (string.IsNullOrEmpty(strDisplayArgument) || string.IsNullOrWhiteSpace(strDisplayArgument))
                AddValidationError(metadata, ArgumentName);
            else
            {
                if (!ArgumentUtil.IsInArgumentLinked<DateTime>(Arg))
                {
                    DateTime dtDisplayArgument = DateTime.Now;
                    if (!DateTime.TryParse(strDisplayArgument, out dtDisplayArgument))
                        AddValidationError(metadata, ArgumentName);
                }
            }
        }

        /// <summary>
        /// strCustomErr must use {0} for the DisplayName and {1} for the argument name, and no
        /// other placeholders, because string.Format receives only those two values.
        /// </summary>
        protected void AddValidationCustomError(NativeActivityMetadata metadata, string ArgumentName, string strCustomErr)
        {
            metadata.AddValidationError(new ValidationError(string.Format(strCustomErr, this.DisplayName, ArgumentName)));
        }

        protected void AddValidationError(NativeActivityMetadata metadata, string ArgumentName)
        {
            metadata.AddValidationError(new ValidationError(string.Format(VALIDATION_ERR, this.DisplayName, ArgumentName)));
        }

        protected void AddValidationError_Number(NativeActivityMetadata metadata, string ArgumentName)
        {
            metadata.AddValidationError(new ValidationError(string.Format(VALIDATION_INT_ERR, this.DisplayName, ArgumentName)));
        }

        protected void AddValidationInvalidError(NativeActivityMetadata metadata, string ArgumentName)
        {
            metadata.AddValidationError(new ValidationError(string.Format(VALIDATION_INVALID_ERR, this.DisplayName, ArgumentName)));
        }

        #endregion

        #region Activity Properties

        public InArgument<string> AssemblyName
        {
            get { return AssemblyNameValue; }
            set { AssemblyNameValue = value; }
        }

        public bool IgnoreErrors
        {
            get { return IgnoreErrorsValue; }
            set { IgnoreErrorsValue = value; }
        }

        /// <summary>
        /// Empty until InitializeRuntime supplies a host.
        /// </summary>
        public string HostName
        {
            get
            {
                if (m_host != null)
                    return m_host.Name;
                return string.Empty;
            }
        }

        /// <summary>
        /// Used as the prefix of the policy's linked output keys in Run, so changing it after
        /// linking breaks the match.
        /// </summary>
        public string Moniker
        {
            get { return m_strMoniker; }
            set { m_strMoniker = value; }
        }

        public string TypeName
        {
            get { return m_strTypeName; }
            set { m_strTypeName = value; }
        }

        /// <summary>
        /// Always false; nothing in this class pauses.
        /// </summary>
        public bool Pause
        {
            get
            {
                return false;
            }
        }

        public string ScriptDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(m_strScriptDir))
                    return "Unused";
                else
                    return m_strScriptDir;
            }
            set
            {
                m_strScriptDir = value;
            }
        }

        /// <summary>
        /// Nullable&lt;Guid&gt;.ToString gives the GUID text when a value is present, and that text
        /// is the ResultsStore key. Without a schedule the result is DateTime.MinValue.
        /// </summary>
        public DateTime PreviousScheduleStartTime
        {
            get
            {
                if (m_ScheduleID.HasValue)
                {
                    return ResultsStore.GetSheduleStartTime(m_ScheduleID.ToString());
                }
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Picks the start of the window to harvest events from. With no schedule it is now minus 1
        /// hour. With a stored schedule start time, that time is returned as is, whatever the
        /// interval. If the stored time is MinValue, the window is now minus the interval in hours,
        /// so an interval of 6 gives now-6h, and an interval of 0 gives now-1h. A
        /// PolicyNotFoundException also gives now-1h, while other exceptions propagate.
        /// </summary>
        public DateTime EventHarvestTime
        {
            get
            {
                DateTime lastRun = DateTime.MinValue;
                try
                {
                    if (!m_ScheduleID.HasValue)
                    {
                        lastRun = DateTime.Now.AddHours(-1);
                    }
                    else
                    {

                        lastRun = ResultsStore.GetSheduleStartTime(m_ScheduleID.ToString());
                        logger.Info("Previous Start Time : " + lastRun.ToLongDateString());

                        // The interval is read even when a start time was found, but it is only
                        // used when that time is MinValue.
                        int interval = ResultsStore.GetSheduleInterval(m_ScheduleID.ToString()); //in hours
                        logger.Info("Previous schedule interval : " + interval);

                        if (lastRun == DateTime.MinValue)
                        {
                            if (interval != 0)
                            {
                                lastRun = DateTime.Now.AddHours(-interval);
                            }
                            else
                            {
                                lastRun = DateTime.Now.AddHours(-1);
                            }
                        }
                    }
                }
                catch (PolicyNotFoundException)
                {
                    lastRun = DateTime.Now.AddHours(-1);
                }

                return lastRun;
            }
        }
        #endregion

        /// <summary>
        /// Must run before any Execute/Run method, because they all dereference m_policy,
        /// m_resultsHandler, m_scriptEvents and m_runspace. Passing bFirst writes the static
        /// first-run flag, which changes the next run's path for every instance.
        /// </summary>
        public void InitializeRuntime(
                                        PolicyResults PolicyResultsHandler,
                                        PSHost host,
                                        Runspace psrunspace,
                                        IResultsHandler resHandler,
                                        IScriptEvents scriptEvents,
                                        Policy pol,
                                        Impersonator imp,
                                        bool bFirst,
                                        Nullable<Guid> policyScheduleID = null)
        {
            try
            {
                this.m_policyResults = PolicyResultsHandler;
                this.m_host = host;
                this.m_runspace = psrunspace;
                this.m_resultsHandler = resHandler;
                this.m_scriptEvents = scriptEvents;
                this.m_policy = pol;
                this.m_imp = imp;
                m_bFirst = bFirst;
                this.m_ScheduleID = policyScheduleID;

                this.m_policy = pol;
                this.m_imp = imp;
            }
            catch (Exception e)
            {
                var msg = e.Message;
            }
        }

        /// <summary>
        /// Null values are skipped. Dictionary.Add throws ArgumentException if the same parameter
        /// name is added twice.
        /// </summary>
        public void AddLinkedOjbect(string strParameter, Object o)
        {
            if (o != null)
                this.m_dicRunParameters.Add(strParameter, o);
        }

        #region Run methods

        // -------------- Extended run script ---------------------------
        public void RunScript(List<ScriptArgument> args, NativeActivityContext context)
        {
            args.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName });
            args.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID });
            args.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            args.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            args.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun, Direction = "In" });

            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, args, InteractiveProxy.StartObjParameters);
            Run(this.m_dicRunParameters);
        }

        /// <summary>
        /// Empty policy names and IDs become "N/A". A null LastRun becomes
        /// DateTime.MinValue.ToString(), whose text depends on the current culture.
        /// </summary>
        public void ExecuteDebug(List<ScriptArgument> args)
        {
            args.Add(new ScriptArgument { Name = "PolicyName", Value = string.IsNullOrEmpty(m_policy.PolicyName) ? "N/A" : m_policy.PolicyName });
            args.Add(new ScriptArgument { Name = "PolicyId", Value = string.IsNullOrEmpty(m_policy.PolicyID) ? "N/A" : m_policy.PolicyID });
            args.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            args.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            args.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });

            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, args, InteractiveProxy.StartObjParameters);
            Run(this.m_dicRunParameters);
        }

        /// <summary>
        /// Same as the overload above, plus the names of output elements handed to ScriptObject.
        /// </summary>
        public void ExecuteDebug(List<ScriptArgument> args, List<string> outputElementNames)
        {
            args.Add(new ScriptArgument { Name = "PolicyName", Value = string.IsNullOrEmpty(m_policy.PolicyName) ? "N/A" : m_policy.PolicyName });
            args.Add(new ScriptArgument { Name = "PolicyId", Value = string.IsNullOrEmpty(m_policy.PolicyID) ? "N/A" : m_policy.PolicyID });
            args.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            args.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            args.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });

            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, args, InteractiveProxy.StartObjParameters, outputElementNames);
            Run(this.m_dicRunParameters);
        }

        /// <summary>
        /// Its name, "Text" or "Xml", is what gets passed to ScriptObject.
        /// </summary>
        public enum OutputType: int { Text, Xml }

        /*
         * Run using 64 bit PowerShell 
         */
        public void Execute64bit(List<ScriptArgument> args, ExecutionEngineEnums.RunspaceType runspaceType, OutputType otType)
        {
            args.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName });
            args.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID });
            args.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            args.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            args.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });

            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, args, 
                                                        InteractiveProxy.StartObjParameters, 
                                                        m_dicRunParameters, otType.ToString());
            RunWithConfiguration(this.m_dicRunParameters, runspaceType);
        }

        /// <summary>
        /// Does not append the standard policy arguments; the caller's list is used as given, along
        /// with the extra true flag to ScriptObject.
        /// </summary>
        public void Execute64bitBuildArgs(List<ScriptArgument> args, ExecutionEngineEnums.RunspaceType runspaceType, OutputType otType)
        {
            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, args,
                                                        InteractiveProxy.StartObjParameters,
                                                        m_dicRunParameters, otType.ToString(),
                                                        true)
                                                        ;
            RunWithConfiguration(this.m_dicRunParameters, runspaceType);
        }

        /// <summary>
        /// Writes the generated script to a GUID-named .ps1 in the temp folder and runs it with a
        /// separate powershell.exe. The result goes into the "Result"/"ResultString" arguments
        /// where those exist.
        /// </summary>
        public void ExecuteAsLoggedOnUser(List<ScriptArgument> args, string strRunAs)
        {
            args.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName });
            args.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID });
            args.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            args.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            args.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });

            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, args, InteractiveProxy.StartObjParameters);

            // The GUID name keeps concurrent runs from overwriting each other's script file.
            string scriptFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".ps1");
            File.WriteAllText(scriptFileName, m_ScriptObject.Script);

            string strApp = @"powershell.exe";
            string strArguments = string.Format(@"-executionPolicy ByPass -NoLogo -NonInteractive -NoProfile -WindowStyle Hidden -File ""{0}""", scriptFileName);
            string strDirectory = null;

            // string.Compare with no options is case-sensitive, so only the exact text "CLU" takes
            // the launcher path.
            if (string.Compare(strRunAs, "CLU") == 0)
            {
                ApplicationLoader.PROCESS_INFORMATION procInfo = new ApplicationLoader.PROCESS_INFORMATION();
                int retValue = 3333;
                string strErrOut = string.Empty;
                // Here Result reflects only whether the launcher call returned true: 0 with
                // "Success", or 1 on failure. Nothing in this branch waits for the script or reads
                // its output.
                if (ApplicationLoader.StartProcessAsLoggedOnUser_FromRunProgram(strApp, strArguments, strDirectory, "Normal", false, "", "", "", out procInfo, out retValue, out strErrOut))
                {
                    var result0 = args.Find(a => a.Name.Equals("Result"));
                    if (result0 != null) result0.SetResult(0);
                    var result1 = args.Find(a => a.Name.Equals("ResultString"));
                    if (result1 != null) result1.SetResult("Success");
                }
                else {
                    var resultf = args.Find(a => a.Name.Equals("Result"));
                    if (resultf != null) resultf.SetResult(1d);
                }
            }
            else
            {
                // Runs powershell.exe under the current identity and collects standard output line
                // by line, each joined with "\r\n". Result then receives the process exit code,
                // and any exception sets Result to 1.
                try
                {
                    Process p = new System.Diagnostics.Process();

                    p.StartInfo = new ProcessStartInfo(strApp, strArguments)
                    {
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true
                    };

                    string strOutput = string.Empty;
                    p.Start();
                    while (!p.StandardOutput.EndOfStream)
                    {
                        strOutput += p.StandardOutput.ReadLine() + "\r\n";
                    }

                    var result1 = args.Find(a => a.Name.Equals("ResultString"));
                    if (result1 != null) result1.SetResult(strOutput);
                    var result = args.Find(a => a.Name.Equals("Result"));
                    if (result != null) result.SetResult(p.ExitCode);
                }
                catch
                {
                    var resultf = args.Find(a => a.Name.Equals("Result"));
                    if (resultf != null) resultf.SetResult(1d);
                }
            }

            // ExecuteAppLoader appends the standard arguments again to the same list. It then
            // rebuilds m_ScriptObject from args, now carrying the Result values set above, and
            // reports them through RunNoPipe without running anything in the runspace.
            ExecuteAppLoader(args);
        }

        /// <summary>
        /// Builds the ScriptObject from the supplied script text. RunAsLoggedOnUser stores
        /// bRunAsCurrentUser in a static property and then calls Run.
        /// </summary>
        public void ExecuteDebug(List<ScriptArgument> args, string script, bool bRunAsCurrentUser)
        {
            args.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName });
            args.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID });
            args.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            args.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            args.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });

            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, script, args);
            RunAsLoggedOnUser(this.m_dicRunParameters, bRunAsCurrentUser);
        }

        /// <summary>
        /// Like ExecuteDebug with a script, but also passes the linked parameters and the output
        /// type name to ScriptObject.
        /// </summary>
        public void ExecuteRunScript64(List<ScriptArgument> args, string script, bool bRunAsCurrentUser, OutputType outputtype)
        {
            args.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName });
            args.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID });
            args.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            args.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            args.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });
            
            this.m_ScriptObject = new ScriptObject(script, this.TypeName, this.DisplayName, args, 
                                                            InteractiveProxy.StartObjParameters, 
                                                            m_dicRunParameters,
                                                            outputtype.ToString());
            RunAsLoggedOnUser(this.m_dicRunParameters, bRunAsCurrentUser);
        }

        /// <summary>
        /// RunNoPipe does not execute strScript. It only reports the arguments and results already
        /// held by the new ScriptObject.
        /// </summary>
        public void ExecuteRunScriptAppLoader(List<ScriptArgument> lArgs, string strScript)
        {
            lArgs.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName });
            lArgs.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID });
            lArgs.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            lArgs.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            lArgs.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });

            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, strScript, lArgs);
            RunNoPipe(this.m_dicRunParameters);
        }

        /// <summary>
        /// Builds the final script text and returns it without executing it. m_ScriptObject is left
        /// unchanged, but the standard arguments are still appended to args.
        /// </summary>
        public string ProcessScript(List<ScriptArgument> args, string script)
        {
            args.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName });
            args.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID });
            args.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            args.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            args.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });

            ScriptObject sob = new ScriptObject(this.TypeName, this.DisplayName, script, args);
            return sob.Script;
        }

        /// <summary>
        /// ?? replaces only null, so an empty PolicyName or PolicyID passes through as empty here,
        /// unlike in ExecuteDebug.
        /// </summary>
        public void ExecuteAppLoader(List<ScriptArgument> lArgs)
        {
            lArgs.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName ?? "N/A" });
            lArgs.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID ?? "N/A" });
            lArgs.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            lArgs.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });
            lArgs.Add(new ScriptArgument { Name = "LastRun", Value = m_policy.LastRun != null ? m_policy.LastRun : DateTime.MinValue.ToString(), Direction = "In" });

            this.m_ScriptObject = new ScriptObject(this.TypeName, this.DisplayName, lArgs, InteractiveProxy.StartObjParameters);
            RunNoPipe(this.m_dicRunParameters);
        }

        /// <summary>
        /// WindowsIdentity.IsSystem is true only for the LocalSystem account. The using block
        /// disposes the identity token.
        /// </summary>
        public bool RunningAsSystem()
        {
            using (WindowsIdentity ident = WindowsIdentity.GetCurrent())
            {
                return ident.IsSystem;
            }
        }

        // -------------- Extended run script ---------------------------



        public void RunNoPipe(Dictionary<string, Object> dicParms)
        {
            m_resultsHandler.Clear();

            m_resultsHandler.OutputObjectResults(m_ScriptObject);
            m_scriptEvents.OnDisplayMessage("BLACK", m_resultsHandler.ResultString.ToString());

            string policyID = string.IsNullOrEmpty(m_policy.PolicyID) ? "N/A" : m_policy.PolicyID;
            string name = string.IsNullOrEmpty(m_policy.PolicyName) ? "N/A" : m_policy.PolicyName;
            string logDir = PrileFenConfiguration.LogDirectory;
            string logName = StringUtils.ValidFileName(string.Format("{0}-{1}", name, policyID.Replace("-", "")));

            // Overwrites the shared static LogFilePath, which Run sets differently, so the file
            // written depends on which path ran last.
            LogFilePath = Path.Combine(logDir, string.Format("{0}.log", logName));
            
            m_policyResults.Add(new ResultObject(m_ScriptObject, IgnoreErrors, m_resultsHandler.ResultString.ToString()));

            // append defaults to false, so this replaces any earlier content of the file.
            OutputResultsToLog();
        }

        /// <summary>
        /// The static flag stays set for later runs of every instance until something changes it.
        /// </summary>
        public void RunAsLoggedOnUser(Dictionary<string, Object> dicParms, bool bRunAsCurrentLoggedOnUser)
        {
            RunAsCurrentLoggedOnUser = bRunAsCurrentLoggedOnUser;
            Run(dicParms);
        }

        /// <summary>
        /// RunspaceType is static as well, so it carries over to later runs of any instance.
        /// </summary>
        public void RunWithConfiguration(Dictionary<string, Object> dicParms, ExecutionEngineEnums.RunspaceType rsType)
        {
            RunspaceType = rsType;
            Run(dicParms);
        }
        /// <summary>
        /// These four static properties are shared by all activities. Run and RunNoPipe set
        /// LogFilePath, and Run sets Logger.
        /// </summary>
        public static string LogFilePath { get; set; } 
        
        public static string Logger { get; set; } 
        public static bool RunAsCurrentLoggedOnUser { get; set; }
        public static ExecutionEngineEnums.RunspaceType RunspaceType { get; set; }

        /// <summary>
        /// The main in-process run. It clears results, builds the policy's log script and inserts
        /// logging into this step's script, then executes it. The first run goes through
        /// PipelineCredentialsCreate and later runs through ExecuteSubsequent. Afterward it copies
        /// output arguments to linked outputs, records and displays the results, and appends to the
        /// log. Exceptions inside the try go to m_scriptEvents.OnException and are not rethrown.
        /// Failures in the log setup before the try reach the caller.
        /// </summary>
        public void Run(Dictionary<string, object> dicParms)
        {
            m_resultsHandler.Clear();

            string policyID = string.IsNullOrEmpty(m_policy.PolicyID) ? "N/A" : m_policy.PolicyID;
            string name = string.IsNullOrEmpty(m_policy.PolicyName) ? "N/A" : m_policy.PolicyName;

            // The "Logger" script template is combined with the schedule, policy ID, name and
            // activity type. LogObject derives the log directory and file name used on the next
            // line.
            LogObject logObj = new LogObject(ScriptReader.getScript("Logger"), m_policy.PolicyScheduleId.ToString(), policyID, name, this.GetType().ToString());
            LogFilePath = Path.Combine(logObj.LogDirectory, string.Format("{0}.log", logObj.Name));
            logObj.SubstituteParameters();
            
            // The static Logger keeps the substituted log script for any code that reads it later.
            Logger = logObj.LogScript;

            // Reuses logObj to rewrite the step's own script with log statements substituted.
            logObj.Script = m_ScriptObject.Script;
            logObj.SubstituteLogStatements();
         
            // NUL characters become spaces before the text is handed to PowerShell.
            string strScript = logObj.Script.Replace('\0', ' '); 
            
            // outArgs is the same list object as m_ScriptObject.Arguments, so results set on its
            // items are what OutputObjectResults and ResultObject see later.
            List<ScriptArgument> outArgs = m_ScriptObject.Arguments;
            String strErrorMessage = string.Empty;
            try
            {
                if (m_bFirst)
                {
                    //Schedule start time
                    try
                    {
                        if (m_ScheduleID.HasValue)
                            ResultsStore.SetSheduleStartTime(m_ScheduleID.ToString());
                    }
                    catch (PolicyNotFoundException)
                    {
                        // Save nothing: when re-running a policy from a Policy Analyzer, schedule is likely missing.
                    }

                    // Only the first run of the process (or after InitializeRuntime resets the
                    // flag) uses this path. It also passes the static run-as and runspace-type
                    // settings.
                    PipelineCredentialsCreate(strScript, m_ScriptObject.UniqueString, ref outArgs);
                    m_bFirst = false;
                }
                else
                {
                    // With linked values present, the overload that prepends a param block and
                    // binds those values is used; otherwise the script runs as is.
                    if (dicParms.Count() > 0)
                    {
                        ExecuteSubsequent(strScript, m_ScriptObject.UniqueString, ref outArgs,
                                            dicParms, ref strErrorMessage);
                    }
                    else
                    {
                        ExecuteSubsequent(strScript, m_ScriptObject.UniqueString, ref outArgs);
                    }
                }

                m_resultsHandler.OutputObjectResults(m_ScriptObject);
                // The policy's output parameters linked to this step ("<Moniker>.<Argument>") take its values.
                foreach (ScriptArgument sa in outArgs.Where(a => m_policy.LinkedOutputParms.ContainsKey(Moniker + "." + a.Name)))
                    m_policy.LinkedOutputParms[Moniker + "." + sa.Name].ForEach(p => p.Result = sa.Result);
                m_policyResults.Add(new ResultObject(m_ScriptObject, IgnoreErrors, m_resultsHandler.ResultString.ToString()));
                m_scriptEvents.OnDisplayMessage("BLACK", m_resultsHandler.ResultString.ToString());
                OutputResultsToLog(true);
            }
            catch (PolicyRequiresImpersonationException excRequiresImpersonate)
            {
                m_scriptEvents.OnException(excRequiresImpersonate);
            }
            catch (UserCannotImpersonateException excCannotImpersonate)
            {
                m_scriptEvents.OnException(excCannotImpersonate);
            }
            catch (ImpersonationFailedException excImpersonateFailed)
            {
                m_scriptEvents.OnException(excImpersonateFailed);
            }
            catch (Exception exc)
            {
                m_scriptEvents.OnException(exc);
            }
        }


        /// <summary>
        /// Execute reports most failures itself, so this mainly sees the
        /// ImpersonatorFailedException it rethrows, which is wrapped as
        /// ImpersonationFailedException with the original as inner exception. Anything else becomes
        /// a plain Exception with a "LogOn User failed: " message, which Run's final catch handles.
        /// </summary>
        private void PipelineCredentialsCreate(string strScript, string strUnique, ref List<ScriptArgument> outArgs)
        {
            try
            {
                Execute(strScript, m_ScriptObject.UniqueString, ref outArgs, EmbeddedCreds, RunAsCurrentLoggedOnUser, RunspaceType);
            }
            catch (ImpersonatorFailedException e_impersonation)
            {
                throw new ImpersonationFailedException("Alternate credentials failed", e_impersonation);
            }
            catch (Exception e)
            {
                // we catch impersonation faliures in the run
                throw new Exception("LogOn User failed: " + e.Message);
            }
        }

        // Execute single script with parametes. Used when not using embedded creds.
        public void Execute(string strScript, string strUnique,
            ref List<ScriptArgument> outArgs, bool bEmbeddedCreds,
            bool bRunAsCurrentLoggedOnUser, ExecutionEngineEnums.RunspaceType rsType)
        {
            try
            {
                m_scriptEvents.OnDisplayMessage("BLACK",
                        string.Format("Running as Execute: {0}", OperatingSystem.IsWindows() ? WindowsIdentity.GetCurrent().Name : Environment.UserName));
                ExecuteImpl(m_runspace, strScript);

                // This lookup is exact and case-sensitive, unlike the case-insensitive name checks
                // in SetOutputsFromTable.
                var outArgsForPipeOut = outArgs.Find(se => (se.Name == "OutPut_64"));
                if (outArgsForPipeOut != null)
                {
                    try
                    {
                        // GetVariable returns null when no such variable exists, and that counts
                        // as a failed step here.
                        var outputResult = m_runspace.SessionStateProxy.GetVariable("_" + strUnique + "_OutPut_64");
                        // A child run that gives nothing back did not reach its end: the step failed.
                        if (outputResult == null || outputResult == System.Management.Automation.Internal.AutomationNull.Value)
                            outArgs.Find(a => a.Name == "Result")?.SetResult(1);

                        if (outputResult != null)
                        {
                            Type t = outputResult.GetType();
                            outArgsForPipeOut.type = t;
                            outArgsForPipeOut.SetResult(outputResult);

                            // A PSObject wrapping a Hashtable is unpacked so each of its keys can
                            // set the matching Out argument.
                            if (String.Compare(outArgsForPipeOut.type.Name, "PSObject") == 0)
                            {
                                // Must do this to extract the results
                                Hashtable hsOutput = null;
                                if (PSObject.AsPSObject(outputResult).BaseObject is Hashtable)
                                    hsOutput = (Hashtable)PSObject.AsPSObject(outputResult).BaseObject;

                                if (hsOutput != null)
                                {
                                    SetOutputsFromTable(hsOutput, outArgs);
                                }
                            }
                            else if (String.Compare(outArgsForPipeOut.type.Name, "Object[]") == 0)
                            {
                                Type t1 = outputResult.GetType();
                                outArgsForPipeOut.type = t1;
                                outArgsForPipeOut.SetResult(outputResult);

                                var ar = (Object[])outputResult;
                                foreach (var rs in ar)
                                {
                                    if (rs is PSObject && PSObject.AsPSObject(rs).BaseObject is Hashtable)
                                    {
                                        Hashtable hsOutput = (Hashtable)PSObject.AsPSObject(rs).BaseObject;
                                        SetOutputsFromTable(hsOutput, outArgs);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        String error = e.Message;
                    }
                }
                else
                {
                    // Get the variables only for the out parameters
                    foreach (var sa in outArgs)
                    {
                        try
                        {
                            var o = m_runspace.SessionStateProxy.GetVariable("_" + strUnique + "_" + sa.Name);
                            if (null != o)
                            {
                                Type t = o.GetType();
                                sa.type = t;
                                sa.SetResult(o);
                            }
                        }
                        catch (Exception e)
                        {
                            String error = e.Message;
                            // There's bound to be an error if the variable doesn't exist its ok.
                            continue;
                        }
                    }
                }
            }
            catch (ImpersonatorFailedException e_impersonation)
            {
                throw e_impersonation;
            }
            catch (Exception e)
            {
                revert();
                ReportException(e);
            }
        }

        // Implementation specific routine
        public void ExecuteImpl(Runspace rspc, string strScript)
        {
            try
            {
                if (this.currentPowerShell == null)
                {
                    this.currentPowerShell = PowerShell.Create();
                    if (null != rspc)
                        if (rspc.RunspaceStateInfo.State != RunspaceState.Opened)
                            rspc.Open();
                }

                this.currentPowerShell.Runspace = rspc;

                // Add the script, in place of what an earlier run of this activity left:
                currentPowerShell.Commands.Clear();
                currentPowerShell.AddScript(strScript);
                // Piping to out-default sends the script's output to the host UI instead of
                // returning it from Invoke. Results therefore come back only through the session
                // variables that Execute and ExecuteSubsequent read.
                currentPowerShell.AddCommand("out-default");

                // Merge the error stream into the output stream so that the Invoke can capture error text.
                currentPowerShell.Commands.Commands[0].MergeMyResults(PipelineResultTypes.Error, PipelineResultTypes.Output);
                // A subscription is added on each call to the same PowerShell instance. The
                // handler below does nothing.
                currentPowerShell.InvocationStateChanged += new EventHandler<PSInvocationStateChangedEventArgs>(currentPowerShell_InvocationStateChanged);

                // Invoke is synchronous, so output variables can be read as soon as it returns.
                currentPowerShell.Invoke();

            }
            catch (Exception exc)
            {
                revert();
                ReportException(exc);
            }
        }

        void currentPowerShell_InvocationStateChanged(object sender, PSInvocationStateChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Runs the script as a Command with isScript true, binding each linked value by name to
        /// the param block that ExecuteSubsequent prepended. There is no out-default here, and the
        /// collection Invoke returns is not kept. The runspace is bound only when a new PowerShell
        /// instance is created.
        /// </summary>
        public void ExecuteImpl(Runspace rspc, string strScript, string strUnique, Dictionary<string, Object> dicParms)
        {
            try
            {
                Command cmd = new Command(strScript, true);

                foreach (string strKey in dicParms.Keys)
                {
                    // For strUnique "ab12" and key "Computer", this binds parameter
                    // "_ab12_Computer".
                    cmd.Parameters.Add("_" + strUnique + '_' + strKey, dicParms[strKey]);
                }

                if (this.currentPowerShell == null)
                {
                    this.currentPowerShell = PowerShell.Create();
                    this.currentPowerShell.Runspace = rspc;
                }
                
                currentPowerShell.Commands.Clear();
                currentPowerShell.Commands.AddCommand(cmd);

                // Merge the error stream into the output stream so that the Invoke can capture error text.
                currentPowerShell.Commands.Commands[0].MergeMyResults(PipelineResultTypes.Error, PipelineResultTypes.Output);
                currentPowerShell.Invoke();
            }
            catch (Exception exc)
            {
                revert();
                ReportException(exc);
            }
        }

        /// <summary>
        /// Turns an exception into an ErrorRecord, reusing the one it carries if it implements
        /// IContainsErrorRecord. It renders the record with out-string in a new runspace and writes
        /// it as an error line on the host. The finally block disposes that PowerShell and sets
        /// currentPowerShell to null, so the next ExecuteImpl starts with a new instance.
        /// </summary>
        private void ReportException(Exception e)
        {
            if (e != null)
            {
                object msh = e as IContainsErrorRecord;
                if (msh != null)
                {
                    msh = ((IContainsErrorRecord)msh).ErrorRecord;
                }
                else
                {
                    msh = new ErrorRecord((Exception)e, "Host.ReportException", ErrorCategory.NotSpecified, null);
                }

                
                currentPowerShell = PowerShell.Create();
                currentPowerShell.Runspace = RunspaceFactory.CreateRunspace();
                currentPowerShell.Runspace.Open();
                try
                {
                    // $input receives the single record from inputCollection, and out-string
                    // formats it the way the console would show it.
                    currentPowerShell.AddScript("$input").AddCommand("out-string");
                    // Do not merge errors, this function emits the error already so we want to 
                    // avoid duplicate errors.

                    Collection<PSObject> result;
                    PSDataCollection<object> inputCollection = new PSDataCollection<object>();
                    inputCollection.Add(msh);
                    // Complete marks the end of input, so the pipeline can finish reading $input.
                    inputCollection.Complete();
                    result = currentPowerShell.Invoke(inputCollection);


                    if (result.Count > 0)
                    {
                        string str = result[0].BaseObject as string;

                        if (!string.IsNullOrEmpty(str))
                        {
                            // remove ending "\r\n"
                            m_host.UI.WriteErrorLine(str.Substring(0, str.Length - 2));
                        }
                    }

                }
                finally
                {
                    currentPowerShell.Runspace.Close();
                    currentPowerShell.Dispose();
                    currentPowerShell = null;
                }
            }
        }

        /// <summary>
        /// Sets each "Out" argument named as a key of the child PowerShell's table of outputs;
        /// "OutPut_64" and "Results_x64" are skipped because they carry the container itself.
        /// </summary>
        private static void SetOutputsFromTable(Hashtable hsOutput, List<ScriptArgument> outArgs)
        {
            // Direction and name are compared without regard to case. Tables built with a
            // PowerShell @{} literal also match keys without regard to case, so "result" in the
            // table can set the "Result" argument.
            foreach (var sa in outArgs)
            {
                try
                {
                    if (String.Compare("Out", sa.Direction, true) == 0 &&
                         String.Compare("OutPut_64", sa.Name, true) != 0 &&
                         String.Compare("Results_x64", sa.Name, true) != 0 &&
                         hsOutput.ContainsKey(sa.Name))
                    {
                        sa.SetResult(hsOutput[sa.Name]);
                    }
                }
                catch (Exception) { /* Some variable don't have values at this point */ }
            }
        }

        /// <summary>
        /// Prepends a param block declaring one mandatory parameter per linked value, then runs the
        /// script with those values bound. For keys "A" and "B" with strUnique "u1", the block
        /// declares $_u1_A and $_u1_B. Each output variable is then read into its argument and
        /// removed. If "OutPut_64" held a Hashtable, its keys also fill the Out arguments.
        /// </summary>
        public void ExecuteSubsequent(string strScript, string strUnique, ref List<ScriptArgument> outArgs, Dictionary<string, Object> dicParms, ref string strErrorMessage)
        {
            try
            {
                string strParmsExecPolicy = string.Empty;

                string strPreParms = "param([Parameter(Position=0, Mandatory=$true, ValueFromPipeLine=$true)] ${0}";
                // Every entry carries Position=0. ExecuteImpl binds the values by name, so the
                // positions are not relied on.
                string strTerm = ",[Parameter(Position=0, Mandatory=$true, ValueFromPipeLine=$true)] ${0}";
                Boolean first = true;
                foreach (string strKey in dicParms.Keys)
                {
                    if (first)
                    {
                        strParmsExecPolicy = string.Format(strPreParms, "_" + strUnique + "_" + strKey);
                    }
                    else
                    {
                        strParmsExecPolicy += string.Format(strTerm, "_" + strUnique + "_" + strKey);
                    }
                    first = false;
                }

                // With an empty dictionary no param block is added, and the script runs without
                // parameters.
                if (!first)//If there are parameters at all
                {
                    strParmsExecPolicy += ")";
                    strScript = strScript.Insert(0, strParmsExecPolicy + Environment.NewLine);
                }

                // Without a runspace nothing runs, and every argument keeps its previous result.
                if (m_runspace == null)
                {
                    return;
                }

                // ExecuteImpl reports its own failures, so this catch only sees exceptions that
                // escape it, and it keeps their message for the caller.
                try
                {
                    ExecuteImpl(m_runspace, strScript, strUnique, dicParms);
                }
                catch (Exception e)
                {
                    strErrorMessage = e.Message;
                }

                Hashtable hsOutput = null;
                foreach (var sa in outArgs)
                {
                    var o = m_runspace.SessionStateProxy.GetVariable("_" + strUnique + "_" + sa.Name);
                    if (null != o)
                    {
                        Type t = o.GetType();

                        sa.type = t;
                        sa.SetResult(o);
                        if (sa.Name == "OutPut_64")
                            hsOutput = PSObject.AsPSObject(o).BaseObject as Hashtable;
                    }
                    // Removing each variable after reading stops a later run in the same runspace
                    // from picking up this run's values.
                    m_runspace.SessionStateProxy.PSVariable.Remove("_" + strUnique + "_" + sa.Name);
                }

                // The child PowerShell's outputs come back in one table, OutPut_64, as in the overload below.
                if (hsOutput != null)
                {
                    SetOutputsFromTable(hsOutput, outArgs);
                }

                return;
            }
            catch (Exception exc)
            {
                revert();
                ReportException(exc);
            }
        }

        /// <summary>
        /// Same readback as Execute, but it first checks for a null runspace, and only unpacks the
        /// OutPut_64 container when it is a PSObject over a Hashtable. It also removes each
        /// per-argument variable after reading it.
        /// </summary>
        public void ExecuteSubsequent(string strScript, string strUnique, ref List<ScriptArgument> outArgs)
        {
            try
            {
                if (m_runspace == null)
                {
                    return;
                }

                ExecuteImpl(m_runspace, strScript);

                var outArgsForPipeOut = outArgs.Find(se => (se.Name == "OutPut_64"));
                if (outArgsForPipeOut != null)
                {
                    try
                    {
                        var outputResult = m_runspace.SessionStateProxy.GetVariable("_" + strUnique + "_OutPut_64");
                        // A child run that gives nothing back did not reach its end: the step failed.
                        if (outputResult == null || outputResult == System.Management.Automation.Internal.AutomationNull.Value)
                            outArgs.Find(a => a.Name == "Result")?.SetResult(1);

                        if (outputResult != null)
                        {
                            Type t = outputResult.GetType();
                            outArgsForPipeOut.type = t;
                            outArgsForPipeOut.SetResult(outputResult);

                            if (String.Compare(outArgsForPipeOut.type.Name, "PSObject") == 0)
                            {
                                // Must do this to extract the results
                                Hashtable hsOutput = null;
                                if (PSObject.AsPSObject(outputResult).BaseObject is Hashtable)
                                    hsOutput = (Hashtable)PSObject.AsPSObject(outputResult).BaseObject;

                                if (hsOutput != null)
                                {
                                    SetOutputsFromTable(hsOutput, outArgs);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        String error = e.Message;
                    }
                }
                else
                {
                    // Get the variables only for the out parameters
                    foreach (var sa in outArgs)
                    {
                        try
                        {
                            var o = m_runspace.SessionStateProxy.GetVariable("_" + strUnique + "_" + sa.Name);

                            if (null != o)
                            {
                                Type t = o.GetType();
                                sa.type = t;
                                sa.SetResult(o);
                            }
                            // Cleared for the same reason as in the other overload, so stale
                            // values cannot leak into the next run.
                            m_runspace.SessionStateProxy.PSVariable.Remove("_" + strUnique + "_" + sa.Name);
                        }
                        catch (Exception) {}
                    }
                }
                return;
            }
            catch (ImpersonatorFailedException e_impersonation)
            {
                throw e_impersonation;
            }
            catch (Exception exc)
            {
                revert();
                ReportException(exc);
            }
        }


        /// <summary>
        /// Starts impersonation only when none is active and the policy names a user. A user who
        /// may not impersonate gets a UserCannotImpersonateException, which Run catches by its own
        /// type.
        /// </summary>
        protected void impersonate()
        {
            if (m_imp == null)
            {
                if (!String.IsNullOrEmpty(m_policy.UserName))
                {
                    if (!String.IsNullOrEmpty(m_policy.UserName) && !Impersonator.CanUserImpersonate())
                        throw new UserCannotImpersonateException("The current user is unable to impersonate");
                    m_imp = new Impersonator();
                    m_imp.BeginImpersonation(m_policy.UserName, m_policy.Domain, m_policy.Password, false);
                }
            }
        }

        /// <summary>
        /// Creates an Impersonator if none exists. It begins impersonating only when the current
        /// logged-on user is requested or the policy names a user, and passes that choice through
        /// to BeginImpersonation.
        /// </summary>
        protected void impersonate(bool bUseCurrentLoggedOnUser)
        {
            if (m_imp == null)
            {
                m_imp = new Impersonator();
            }

            if (m_imp != null)
            {
                if (bUseCurrentLoggedOnUser || !String.IsNullOrEmpty(m_policy.UserName))
                {
                    m_imp.BeginImpersonation(m_policy.UserName,
                                         m_policy.Domain,
                                         m_policy.Password,
                                         bUseCurrentLoggedOnUser);
                }
            }
        }

        /// <summary>
        /// Undoes any active impersonation and clears the field. A second call does nothing, so the
        /// error paths can call it without checking.
        /// </summary>
        protected void revert()
        {
            if (m_imp != null)
            {
                m_imp.UndoImpersonation();
                m_imp = null;
            }
        }

        /// <summary>
        /// Writes the handler's result text to the shared LogFilePath, appending when append is
        /// true (as Run does) and overwriting otherwise (as RunNoPipe does). Empty text writes
        /// nothing. File errors are caught here and do not reach the caller.
        /// </summary>
        protected void OutputResultsToLog(bool append = false)
        {

            if (!string.IsNullOrEmpty(m_resultsHandler.ResultString))
            {
                try
                {
                    if (append)
                        File.AppendAllText(LogFilePath, m_resultsHandler.ResultString);
                    else
                        File.WriteAllText(LogFilePath, m_resultsHandler.ResultString);
                }
                catch
                {
                }
            }

        }

        #endregion

    }
}
