using System;
using System.Collections.Generic;
using System.Activities;
using System.ServiceProcess;
using System.Security.Principal;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that writes one entry to an event log. It validates its inputs when the
    /// workflow is built, then hands them to the script runner and gets back only a result code.
    /// </summary>
    public sealed class CreateEvent : ScriptActivity
    {
        /// <summary>
        /// [Optional] Specifies the computer on which the event is to be logged. The value of this parameter can be either a Fully Qualified Domain Name (FQDN) or an IP address. If you do not specify a value for the ComputerName parameter, the local computer is used by default.
        /// </summary>
        public InArgument<string> Computer { get; set; }
        /// <summary>
        /// Each parameter comes as four properties. The argument holds the value, _DisplayArg holds
        /// the designer text that validation checks, _Item holds an optional linked object, and
        /// _ItemProp names the property on that object.
        /// </summary>
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the name of the classic event log to which the event is written. If you specify a custom log name, the WriteEvent function creates that classic event log. Web log files and Windows Vista, Windows Server 2008, or Windows 7 log files cannot be used. Returns an error if the specified log file name is invalid.
        /// </summary>
        public InArgument<string> LogName { get; set; }
        public string LogName_DisplayArg { get; set; }
        public InArgument<object> LogName_Item { get; set; }
        public string LogName_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the event source name for the policy. The source name is limited to 8 characters. If you specify a custom source name, the WriteEvent function creates that event source in the event log and associates it with EventApplication.dll. Returns an error if the specified source is invalid.
        /// </summary>
        public InArgument<string> Source { get; set; }
        public string Source_DisplayArg { get; set; }
        public InArgument<object> Source_Item { get; set; }
        public string Source_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the message text of the event.
        /// </summary>
        public InArgument<string> Message { get; set; }
        public string Message_DisplayArg { get; set; }
        public InArgument<object> Message_Item { get; set; }
        public string Message_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the type of the event entry created by the function:
        /// -- Error
        /// -- FailureAudit
        /// -- Information
        /// -- SuccessAudit
        /// -- Warning
        /// Returns an error if the specified entry type is invalid.
        /// </summary>
        public InArgument<string> Type { get; set; }
        public string Type_DisplayArg { get; set; }
        public InArgument<object> Type_Item { get; set; }
        public string Type_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the event identifier. The event source determines the meaning of the event identifier. Event log viewers rely on these identifiers to find descriptive information in disk resident message DLL files that are maintained by event sources.
        /// </summary>
        public InArgument<string> EventId { get; set; }
        public string EventId_DisplayArg { get; set; }
        public InArgument<object> EventId_Item { get; set; }
        public string EventId_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the event category. This is a source-specific value, used by the event viewer to filter events in the event log. If not specified, this parameter defaults to zero (0). If the function is passing data in the lpData parameter, the message string should refer to any strings passed in the data area. This way, an application can provide local language strings for each string passed in the data area.
        /// </summary>
        public InArgument<string> Category { get; set; }
        public string Category_DisplayArg { get; set; }
        public InArgument<object> Category_Item { get; set; }
        public string Category_ItemProp { get; set; }

        /// <summary>
        /// [Optional] Specifies event-specific raw (binary) data to be recorded in the log. The function ignores this parameter if the Windows NT file format is passed in the Raw parameter. For classic format log files, if an application interprets this binary data, it might use this parameter to determine whether to include the message text in the event log. The log viewer uses the event category to filter the event log. Event categories must be defined in localized files. This parameter is interpreted only for classic format log files.
        /// </summary>
        public InArgument<string> Data { get; set; }
        public string Data_DisplayArg { get; set; }
        public InArgument<object> Data_Item { get; set; }
        public string Data_ItemProp { get; set; }

        public CreateEvent()
        {
            // The display name comes from resource text, so it follows the localized resources
            // rather than the class name.
            this.DisplayName = ValnoLix.Activity_ResourceText.CreateEvent_DisplayName;
        }

        /// <summary>
        /// Validation runs when the workflow is built, not when it runs. Data is left out here, so
        /// it is the only input that may be left empty.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The label is the literal "Computer" rather than a resource string, so the error for
            // this field is not localized.
            if (!string.IsNullOrEmpty(Computer_DisplayArg))
                ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEvent_IP_LogName_Label, LogName_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEvent_IP_Source_Label, Source_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEvent_IP_Message_Label, Message_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEvent_IP_Type_Label, Type_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEvent_IP_EventId_Label, EventId_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.CreateEvent_IP_Category_Label, Category_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // The shared run-parameter dictionary is cleared first so linked objects from an
            // earlier run of this same activity instance are not passed along again.
            m_dicRunParameters.Clear();
            // The argument name must match the parameter name the script expects. The last flag is
            // true for every input here, Data included, even though Data is optional.
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(System.String), Computer.Get(context), Computer.Direction.ToString(), true));
            // Each linked object is registered under the same key as its argument, so the runner
            // can pair it with the _ItemProp property name.
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            lstArgs.Add(new ScriptArgument("LogName", LogName_ItemProp, typeof(System.String), LogName.Get(context), LogName.Direction.ToString(), true));
            AddLinkedOjbect("LogName", LogName_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Source", Source_ItemProp, typeof(System.String), Source.Get(context), Source.Direction.ToString(), true));
            AddLinkedOjbect("Source", Source_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Message", Message_ItemProp, typeof(System.String), Message.Get(context), Message.Direction.ToString(), true));
            AddLinkedOjbect("Message", Message_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Type", Type_ItemProp, typeof(System.String), Type.Get(context), Type.Direction.ToString(), true));
            AddLinkedOjbect("Type", Type_Item.Get(context));
            lstArgs.Add(new ScriptArgument("EventId", EventId_ItemProp, typeof(System.String), EventId.Get(context), EventId.Direction.ToString(), true));
            AddLinkedOjbect("EventId", EventId_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Category", Category_ItemProp, typeof(System.String), Category.Get(context), Category.Direction.ToString(), true));
            AddLinkedOjbect("Category", Category_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Data", Data_ItemProp, typeof(System.String), Data.Get(context), Data.Direction.ToString(), true));
            AddLinkedOjbect("Data", Data_Item.Get(context));
            // Result is an output argument. It is bound to the context so the runner can write the
            // script's integer return code back into the workflow.
            lstArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, Result, false));
            // Runs through the debug execution path, unlike ConnectMailbox, which uses the 64-bit
            // path.
            ExecuteDebug(lstArgs);
        }
    }
}
