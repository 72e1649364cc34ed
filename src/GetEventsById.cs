using System;
using System.Collections.Generic;
using System.Activities;
using System.ServiceProcess;
using System.Security.Principal;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that returns the entries in one log whose event IDs match a
    /// comma-separated list.
    /// </summary>
    public sealed class GetEventsById : ScriptActivity
    {
        /// <summary>
        /// [Optional] Specifies the computer from which you want to retrieve event logs. The value of this parameter can be either a Fully Qualified Domain Name (FQDN) or an IP address. If you do not specify a value for the ComputerName parameter, the local computer is used by default.
        /// </summary>
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the name of the event log to be retrieved. Example Exchange, Application, System, etc.
        /// </summary>
        public InArgument<string> LogName { get; set; }
        public string LogName_DisplayArg { get; set; }
        public InArgument<object> LogName_Item { get; set; }
        public string LogName_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Returns only EventLogEntry objects that match these event identifiers. Identifiers are application specific. To specify multiple events, use the commas to delineate between each.
        /// </summary>
        public InArgument<string> EventId { get; set; }
        public string EventId_DisplayArg { get; set; }
        public InArgument<object> EventId_Item { get; set; }
        public string EventId_ItemProp { get; set; }

        /// <summary>
        /// Returns an output array of event log objects. Event Log fields are Index, Time, Date, EntryType, Source, InstanceID, Timewritten, Message, Category, CategoryNumber, ReplacementStrings, Data.
        /// </summary>
        public OutArgument<IEnumerable<object>> Events { get; set; }

        public GetEventsById()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.GetEventsById_DisplayName;
        }

        /// <summary>
        /// EventId must be filled in as well as Computer and LogName, because the IDs are this
        /// activity's only filter.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (!string.IsNullOrEmpty(Computer_DisplayArg))
                ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetEventsById_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetEventsById_IP_LogName_Label, LogName_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetEventsById_IP_EventId_Label, EventId_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(System.String), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            lstArgs.Add(new ScriptArgument("LogName", LogName_ItemProp, typeof(System.String), LogName.Get(context), LogName.Direction.ToString(), true));
            AddLinkedOjbect("LogName", LogName_Item.Get(context));
            lstArgs.Add(new ScriptArgument("EventId", EventId_ItemProp, typeof(System.String), EventId.Get(context), EventId.Direction.ToString(), true));
            AddLinkedOjbect("EventId", EventId_Item.Get(context));
            // Matching entries come back through Events. Result carries the script's return code
            // separately.
            lstArgs.Add(new ScriptArgument("Events", typeof(IEnumerable<object>), context, Events, false));
            lstArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, Result, false));
            ExecuteDebug(lstArgs);
        }
    }
}
