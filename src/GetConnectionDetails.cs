/*
 * Workflow activity with no inputs that registers fourteen outputs describing an SSH connection,
 * from the IO text and shell flags through cipher, MAC, versions, host, host key, port and user
 * name, plus the inherited Result, and then hands the list to ExecuteDebug. Each entry pairs the
 * script-side name with its OutArgument and the running context.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;
using log4net;


namespace PolicyExecutor
{
    public sealed class GetConnectionDetails : ScriptActivity
    {

        public OutArgument<string> IO { get; set; }

        public OutArgument<bool> ShellOpened { get; set; }

        public OutArgument<bool> ShellConnected { get; set; }

        public OutArgument<bool> RemoveTerminalEmulationCharacters { get; set; }

        public OutArgument<string> ExpectPattern { get; set; }

        public OutArgument<bool> Connected { get; set; }

        public OutArgument<string> Cipher { get; set; }
        public OutArgument<string> Mac { get; set; }
        public OutArgument<string> ServerVersion { get; set; }
        public OutArgument<string> ClientVersion { get; set; }
        public OutArgument<string> Host { get; set; }
        public OutArgument<string> HostKey { get; set; }

        /// <summary>
        /// Port is typed double in both this property and its ScriptArgument entry, so the two must
        /// be changed together.
        /// </summary>
        public OutArgument<double> Port { get; set; }

        public OutArgument<string> Username { get; set; }
        public GetConnectionDetails()
        {
            DisplayName = GVCommon.Activity_ResourceText.GetConnectionDetails_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            // Emptied before the entries are built, so the run begins with no parameters left from
            // an earlier execution of this instance.
            m_dicRunParameters.Clear();
            
            // Output form of ScriptArgument: name, declared type, context and the OutArgument
            // itself; the trailing false is the same for every output entry in this activity.
            scriptArguments.Add(new ScriptArgument("IO", typeof(string), context, IO, false));
            scriptArguments.Add(new ScriptArgument("ShellOpened", typeof(bool), context, ShellOpened, false));
            scriptArguments.Add(new ScriptArgument("ShellConnected", typeof(bool), context, ShellConnected, false));
            scriptArguments.Add(new ScriptArgument("RemoveTerminalEmulationCharacters", typeof(bool), context, RemoveTerminalEmulationCharacters, false));
            scriptArguments.Add(new ScriptArgument("ExpectPattern", typeof(string), context, ExpectPattern, false));
            scriptArguments.Add(new ScriptArgument("Connected", typeof(bool), context, Connected, false));
            scriptArguments.Add(new ScriptArgument("Cipher", typeof(string), context, Cipher, false));
            scriptArguments.Add(new ScriptArgument("Mac", typeof(string), context, Mac, false));
            scriptArguments.Add(new ScriptArgument("ServerVersion", typeof(string), context, ServerVersion, false));
            scriptArguments.Add(new ScriptArgument("ClientVersion", typeof(string), context, ClientVersion, false));
            scriptArguments.Add(new ScriptArgument("Host", typeof(string), context, Host, false));
            scriptArguments.Add(new ScriptArgument("HostKey", typeof(string), context, HostKey, false));
            scriptArguments.Add(new ScriptArgument("Port", typeof(double), context, Port, false));
            scriptArguments.Add(new ScriptArgument("Username", typeof(string), context, Username, false));
            // Result is inherited from ScriptActivity rather than declared in this class, and it
            // is added after all the connection outputs.
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
