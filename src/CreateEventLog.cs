using System;
using System.Collections.Generic;
using System.Activities;
using System.ServiceProcess;
using System.Security.Principal;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that creates a classic event log and registers a source for it. It returns
    /// only a result code.
    /// </summary>
    public sealed class CreateEventLog : ScriptActivity
    {
        /// <summary>
        /// [Optional] Specifies the computer on which you want to create the event log. The value of this parameter can be either a Fully Qualified Domain Name (FQDN) or an IP address. If you do not specify a value for the ComputerName parameter, the local computer is used by default.
        /// </summary>
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        /// <summary>
        /// [Optional] Specifies the name of the log file for classic event log files. The CreateEvent activity creates a file with this name.
        /// </summary>
        public InArgument<string> LogName { get; set; }
        public string LogName_DisplayArg { get; set; }
        public InArgument<object> LogName_Item { get; set; }
        public string LogName_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the name that the event is to register to create the event log. The source name is limited to 8 characters. The registration of Source also configures that source to write events to the log specified by LogName.
        /// </summary>
        public InArgument<string> Source { get; set; }
        public string Source_DisplayArg { get; set; }
        public InArgument<object> Source_Item { get; set; }
        public string Source_ItemProp { get; set; }

        /// <summary>
        /// [Optional] Specifies the path to the text file that constitutes the source's message resource file. If MsgResFile is not specified, NewEventLog uses the existing MsgResFile already configured for this source. If this source has no existing MsgResFile, then you will receive an error stating that certain event IDs cannot be found using the source. The EventApplication.dll file is used for this parameter to display the events related to the policy.
        /// </summary>
        public InArgument<string> MsgResFile { get; set; }
        public string MsgResFile_DisplayArg { get; set; }
        public InArgument<object> MsgResFile_Item { get; set; }
        public string MsgResFile_ItemProp { get; set; }

        /// <summary>
        /// [Optional] Specifies the path to the text file that constitutes the source's category resource file, if any. If CategoryResourceFile is not specified, NewEventLog uses the existing CategoryResourceFile already configured for this source, if any.
        /// </summary>
        public InArgument<string> CatResFile { get; set; }
        public string CatResFile_DisplayArg { get; set; }
        public InArgument<object> CatResFile_Item { get; set; }
        public string CatResFile_ItemProp { get; set; }

        public CreateEventLog()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.CreateEventLog_DisplayName;
        }

        /// <summary>
        /// LogName and Source are required in the designer, even though the summaries mark LogName
        /// as optional; Computer may stay empty (the local computer).
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Validation covers only the first three fields. MsgResFile and CatResFile may stay
            // empty.
            if (!string.IsNullOrEmpty(Computer_DisplayArg))
                ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEventLog_IP_Computer_Label , Computer_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEventLog_IP_LogName_Label , LogName_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEventLog_IP_Source_Label , Source_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(System.String), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            // This call passes LogName_ItemProp on, and LogName_Item is linked just below.
            lstArgs.Add(new ScriptArgument("LogName", LogName_ItemProp, typeof(System.String), LogName.Get(context), LogName.Direction.ToString(), true));
            AddLinkedOjbect("LogName", LogName_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Source", Source_ItemProp, typeof(System.String), Source.Get(context), Source.Direction.ToString(), true));
            AddLinkedOjbect("Source", Source_Item.Get(context));
            // The resource-file arguments carry false as the final flag, while the required inputs
            // carry true.
            lstArgs.Add(new ScriptArgument("MsgResFile", MsgResFile_ItemProp, typeof(System.String), MsgResFile.Get(context), MsgResFile.Direction.ToString(), false));
            AddLinkedOjbect("MsgResFile", MsgResFile_Item.Get(context));
            lstArgs.Add(new ScriptArgument("CatResFile", CatResFile_ItemProp, typeof(System.String), CatResFile.Get(context), CatResFile.Direction.ToString(), false));
            AddLinkedOjbect("CatResFile", CatResFile_Item.Get(context));
            // The result code is the only output.
            lstArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, Result, false));
            ExecuteDebug(lstArgs);
        }
    }
}
