/*
 * Declares a workflow activity with twelve string outputs plus the inherited integer Result. On
 * each run it pairs every output with a script argument of the same name and hands the whole list
 * to ExecuteDebug. It gathers no input arguments, so the bound outputs are the only link between
 * this activity and its workflow.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class GetBIOSInformation : ScriptActivity
    {
        /// <summary>
        /// Only the designer-visible name comes from the resource table; the auto-properties are
        /// not set, so any output left unbound stays null.
        /// </summary>
        public GetBIOSInformation()
        {
            DisplayName = Activity_ResourceText.GetBIOSInformation_DisplayName;
        }


        public OutArgument<string> SMBIOSBIOSVersion { get; set; }
        public OutArgument<string> SMBIOSMajorVersion { get; set; }
        public OutArgument<string> SMBIOSMinorVersion { get; set; }
        public OutArgument<string> Name { get; set; }
        public OutArgument<string> Manufacturer { get; set; }
        public OutArgument<string> SerialNumber { get; set; }
        public OutArgument<string> Version { get; set; }
        public OutArgument<string> Description { get; set; }
        public OutArgument<string> Status { get; set; }
        public OutArgument<string> BuildNumber { get; set; }
        public OutArgument<string> ReleaseDate { get; set; }
        public OutArgument<string> CurrentLanguage { get; set; }


        /// <summary>
        /// A new argument list is built on every run, so no list object is carried from one
        /// execution to the next.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {

            List<ScriptArgument> ScriptArguments = new List<ScriptArgument>();
            // The dictionary is an inherited member that outlives a single run of this instance,
            // so it is emptied before this run registers anything.
            m_dicRunParameters.Clear();


            // Each name string repeats its property name, and only the string is passed along, so
            // renaming a property leaves its script-side name unchanged.
            ScriptArguments.Add(new ScriptArgument(@"SMBIOSBIOSVersion", typeof(string), context, SMBIOSBIOSVersion, false));
            ScriptArguments.Add(new ScriptArgument(@"SMBIOSMajorVersion", typeof(string), context, SMBIOSMajorVersion, false));
            ScriptArguments.Add(new ScriptArgument(@"SMBIOSMinorVersion", typeof(string), context, SMBIOSMinorVersion, false));
            ScriptArguments.Add(new ScriptArgument(@"Name", typeof(string), context, Name, false));
            ScriptArguments.Add(new ScriptArgument(@"Manufacturer", typeof(string), context, Manufacturer, false));
            ScriptArguments.Add(new ScriptArgument(@"SerialNumber", typeof(string), context, SerialNumber, false));
            ScriptArguments.Add(new ScriptArgument(@"Version", typeof(string), context, Version, false));
            ScriptArguments.Add(new ScriptArgument(@"Description", typeof(string), context, Description, false));
            ScriptArguments.Add(new ScriptArgument(@"Status", typeof(string), context, Status, false));
            ScriptArguments.Add(new ScriptArgument(@"BuildNumber", typeof(string), context, BuildNumber, false));
            ScriptArguments.Add(new ScriptArgument(@"ReleaseDate", typeof(string), context, ReleaseDate, false));
            ScriptArguments.Add(new ScriptArgument(@"CurrentLanguage", typeof(string), context, CurrentLanguage, false));
            // Result comes from the base class and is the only integer output; it goes after the
            // twelve strings.
            ScriptArguments.Add(new ScriptArgument(@"Result", typeof(int), context, Result, false));
                        

            ExecuteDebug(ScriptArguments);

        }
    }
}
