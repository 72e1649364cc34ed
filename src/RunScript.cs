/*
 * Runs a Base64-encoded PowerShell script with dynamically defined input and output arguments.
 * CacheMetadata binds the InArgs and OutArgs entries plus RunAsCLU, OutPut_64 and Results_x64, and
 * rejects an empty script. Execute turns the bound values into ScriptArgument objects and lets
 * ProcessScript build the final script text. It then picks one route: a separate PowerShell
 * process under the policy's credentials, a process in the logged-on user's session when RunAsCLU
 * is set under AgentHost, or the in-process 64-bit or debug runner. Each route sets the Result
 * argument before handing the arguments on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Activities;
using System.Collections;
using System.Collections.ObjectModel;
using System.Activities.Validation;
using System.Activities.Statements;
using GVCommon;
using System.Management.Automation;
using PolicyExecutor.Utils;
using System.Activities.Expressions;
using Microsoft.VisualBasic.Activities;
using PolicyExecutor;
using System.DirectoryServices.ActiveDirectory;
using System.Runtime.InteropServices;

namespace PolicyExecutor
{
    public sealed class RunScript : ScriptActivity
    {
        public Dictionary<string, InArg> InArgs { get; set; }
        public Dictionary<string, OutArg> OutArgs { get; set; }
        /// <summary>
        /// Set to false in the constructor through the implicit conversion from bool to a literal
        /// InArgument.
        /// </summary>
        public InArgument<bool> RunAsCLU{ get; set; }

        public OutArgument<String> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }
        /// <summary>
        /// Holds Base64 of ASCII text; decoding maps any byte above 127 to '?'.
        /// </summary>
        public string script { get; set; }

        public string genArgEvent { get; set; }

        public RunScript()
        {
            DisplayName = Activity_ResourceText.RunScript_DisplayName;
            InArgs = new Dictionary<string, InArg>();
            OutArgs = new Dictionary<string, OutArg>();
            script = "";
            RunAsCLU = false;
        }

        /// <summary>
        /// Builds the whole argument set by hand from the dictionaries and the fixed properties;
        /// base.CacheMetadata is not called.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            Collection<RuntimeArgument> args = new Collection<RuntimeArgument>();

            foreach (InArg arg in InArgs.Values)
            {
                if (arg.Arg != null)
                {
                    RuntimeArgument argument = new RuntimeArgument(arg.Name, arg.Arg.ArgumentType, arg.Arg.Direction, arg.isRequired);
                    metadata.Bind(arg.Arg, argument);
                    args.Add(argument);
                }

                // The "_Item" suffix matches the name used with AddLinkedOjbect in Execute.
                RuntimeArgument itemArgument = (RuntimeArgument)new RuntimeArgument(arg.Name + "_Item", arg.Item.ArgumentType, arg.Item.Direction);
                metadata.Bind(arg.Item, itemArgument);
                args.Add(itemArgument);
            }
            foreach (OutArg outArg in OutArgs.Values)
            {
                RuntimeArgument argument = new RuntimeArgument(outArg.Name, outArg.Arg.ArgumentType, outArg.Arg.Direction);
                metadata.Bind(outArg.Arg, argument);
                args.Add(argument);
            }

            RuntimeArgument RunAsCLU_argument = new RuntimeArgument("RunAsCLU", typeof(bool), ArgumentDirection.In);
            metadata.Bind(this.RunAsCLU, RunAsCLU_argument);
            args.Add(RunAsCLU_argument);
             
            RuntimeArgument OutPut_64_Argument = new RuntimeArgument("OutPut_64", typeof(string), ArgumentDirection.Out);
            metadata.Bind(this.OutPut_64, OutPut_64_Argument);
            args.Add(OutPut_64_Argument);

            RuntimeArgument Results_x64_Argument = new RuntimeArgument("Results_x64", typeof(IEnumerable<Object>), ArgumentDirection.Out);
            metadata.Bind(this.Results_x64, Results_x64_Argument);
            args.Add(Results_x64_Argument);

            // With an empty script, the error is added and SetArgumentsCollection is skipped, so
            // none of the collected arguments are installed.
            if (String.IsNullOrEmpty(script))
            {
                ValidationError error = new ValidationError(ResourceText.Activities_RunScript_PleaseEnterAScript);
                metadata.AddValidationError(error);
                return;
            }
            metadata.SetArgumentsCollection(args);
        }

        /// <summary>
        /// Returns a literal string argument's value, a Visual Basic expression wrapped in brackets
        /// (expression x gives "[x]"), or an empty string for null or any other expression. The
        /// argument must be an InArgument&lt;String&gt;, or the cast throws.
        /// </summary>
        public static string getMyInArgumentValue(System.Activities.Argument inArg)
        {
            // Check for non-null values so that a null-reference 
            // exception is not thrown.
            if (inArg != null)
            {
                System.Activities.Activity<String> inArgExpr =
                    ((InArgument<String>)inArg).Expression;
                var argExpr = inArgExpr as VisualBasicValue<string>;
                // Check for a literal expression first, because Literal<Type>
                // is derived from InArgument<String>, but you must
                // use a Literal<String> as the return value.
                if (inArgExpr is Literal<String>)
                {
                    return ((Literal<String>)inArgExpr).Value;
                }
                // If this is not a literal expression, it is a 
                // VisualBasicExpression. There is probably a better way
                // to test for this.
                else if (inArgExpr is VisualBasicValue<string>)
                {
                    return "[" + argExpr.ExpressionText + "]";

                }
            }
            // Return string.Empty if there is no literal value.
            return string.Empty;
        }

        // The Execute method is invoked when the Activity runs.
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            foreach (InArg arg in InArgs.Values)
            {
                // Password values are passed through EncryptUtil.Decrypt before being handed to
                // the script.
                if ("password".Equals(arg.ArgType))
                {
                    args.Add(new ScriptArgument(arg.Name, arg.ItemProp, arg.Arg.GetType(), EncryptUtil.Decrypt(arg.Arg.Get(context).ToString()), ArgumentDirection.In.ToString(), arg.isRequired)); 
                }
                else
                {
                    args.Add(new ScriptArgument(arg.Name, arg.ItemProp, arg.Arg.GetType(), arg.Arg.Get(context), ArgumentDirection.In.ToString(), arg.isRequired));   
                }
                // Registered as "<name>_Item", the same name bound in CacheMetadata.
                AddLinkedOjbect(arg.Name + "_Item", arg.Item.Get(context));
            }
            foreach (OutArg outArg in OutArgs.Values)
            {
                args.Add(new ScriptArgument(outArg.Name, outArg.Arg.GetType(), context, outArg.Arg));
            }
            args.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result));
            // The 64-bit outputs are passed only on a 64-bit OS, the same condition that selects
            // ExecuteRunScript64 at the end.
            if (OSDetection.IsWin64BitOS(Environment.OSVersion))
            {
                args.Add(new ScriptArgument("OutPut_64", typeof(String), context, OutPut_64));
                args.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, Results_x64));
            }
            args.Add(new ScriptArgument("RunAsCLU", typeof(bool), this.RunAsCLU.Get(context), this.RunAsCLU.Direction.ToString(),true));
            // Kept as a separate local so its Value can be tested when choosing the route below.
            var RunAsCLU = new ScriptArgument("RunAsCLU", typeof(bool), this.RunAsCLU.Get(context), this.RunAsCLU.Direction.ToString(),true);
            // The processed script is used only by the two process routes; the in-process routes
            // at the end decode script again and pass the raw text.
            string strScript = ProcessScript(args, Encoding.ASCII.GetString(System.Convert.FromBase64String(script)));

            ApplicationLoader.PROCESS_INFORMATION procInfo = new ApplicationLoader.PROCESS_INFORMATION();
            // A policy user name selects the run-as route, which takes precedence over RunAsCLU.
            if (!string.IsNullOrEmpty(m_policy.UserName))
            {
                this.revert();
                int result = 0;
                // The script is wrapped in "& { }" and passed as -EncodedCommand (Base64 of its
                // UTF-16 text), so quotes in the script text reach PowerShell as written.
                bool started = ApplicationLoader.StartProcessAsUser_ForRunScript(
                    "c:\\WINDOWS\\system32\\windowspowershell\\v1.0\\powershell.exe -WindowStyle Hidden -NonInteractive -EncodedCommand " + Convert.ToBase64String(Encoding.Unicode.GetBytes(" & { " + strScript + " } ")), m_policy.UserName, m_policy.Domain, m_policy.Password,
                    out procInfo, out result); 

                int ProcessID = (int)procInfo.dwProcessId;

                // ProcessID is set only if an argument with that name is already in the list,
                // because this method adds none.
                foreach (ScriptArgument sa in args)
                {
                    if (0 == string.Compare("Result", sa.Name))
                    {
                        // Result is 0 once the process is started (1 when it could not start),
                        // without waiting for the script's own outcome.
                        sa.SetResult(started ? 0 : 1); 
                    }
                    if (0 == string.Compare("ProcessID", sa.Name))
                    {
                        sa.SetResult(ProcessID); 
                    }
                }

                // Passes the arguments and processed script on and returns without running the
                // script in this process.
                ExecuteRunScriptAppLoader(args, strScript);

                return;
            }


            // Requires both RunAsCLU and the AgentHost host name; under any other host the flag
            // only reaches the in-process runner.
            if ((bool)RunAsCLU.Value && this.HostName.Equals("AgentHost"))
            {
                int sessionId = 3333;
                string errorMsg = string.Empty;
                // Starts PowerShell in the logged-on user's session, with the script wrapped in
                // "&{ }" and sent as Base64 UTF-16 like the run-as route, but without a hidden
                // window.
                if (ApplicationLoader.StartProcessAsLoggedOnUser_FromRunScript(
                    "c:\\WINDOWS\\system32\\windowspowershell\\v1.0\\powershell.exe -NonInteractive -EncodedCommand " + Convert.ToBase64String(Encoding.Unicode.GetBytes("&{ " + strScript + " } ")),  out procInfo, out sessionId, out errorMsg))
                {
                    int ProcessID = (int)procInfo.dwProcessId;

                    

                    foreach (ScriptArgument sa in args)
                    {
                        if (0 == string.Compare("Result", sa.Name))
                        {
                            sa.SetResult(0);
                        }
                        if (0 == string.Compare("ProcessID", sa.Name))
                        {
                            sa.SetResult(ProcessID); 
                        }
                    }

                    ExecuteRunScriptAppLoader(args, strScript);

                    return;
                }
                // When the start fails, the error text is shown and Result is set to 1 as a double
                // before the arguments are still passed on.
                m_scriptEvents.OnDisplayMessage("White", errorMsg);
                foreach (ScriptArgument sa in args)
                {
                    if (0 == string.Compare("Result", sa.Name))
                    {
                        sa.SetResult(1d);
                    }
                }
                ExecuteRunScriptAppLoader(args, strScript);
                return;
            }

            // The in-process route sets Result to 0 before the script runs.
            foreach (ScriptArgument sa in args)
            {
                if (0 == string.Compare("Result", sa.Name))
                {
                    sa.SetResult(0);
                }
            }
                
   
            // On a 64-bit OS the script runs through ExecuteRunScript64 with XML output, otherwise
            // through ExecuteDebug, and both receive the RunAsCLU value.
            if (OSDetection.IsWin64BitOS(Environment.OSVersion))
            {
                ExecuteRunScript64(args, Encoding.ASCII.GetString(System.Convert.FromBase64String(script)), (bool)RunAsCLU.Value, OutputType.Xml);
            }
            else
            {
                ExecuteDebug(args, Encoding.ASCII.GetString(System.Convert.FromBase64String(script)), (bool)RunAsCLU.Value );
            }
                           
        }

    }
}
