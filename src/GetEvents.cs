using System;
using System.Collections.Generic;
using System.Activities;
using System.ServiceProcess;
using System.Security.Principal;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that reads event log entries filtered by date range, source, IDs, type and
    /// count. It returns them in Events along with a result code.
    /// </summary>
    public sealed class GetEvents : ScriptActivity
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
        /// [Mandatory] Specifies the starting date+time of the events to be retrieved. Generally use æTodayÆ
        /// </summary>
        public InArgument<DateTime> StartDate { get; set; }
        public string StartDate_DisplayArg { get; set; }
        public InArgument<object> StartDate_Item { get; set; }
        public string StartDate_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the ending date+time of the events to be retrieved. Generally use æTodayÆ
        /// </summary>
        public InArgument<DateTime> EndDate { get; set; }
        public string EndDate_DisplayArg { get; set; }
        public InArgument<object> EndDate_Item { get; set; }
        public string EndDate_ItemProp { get; set; }

        /// <summary>
        /// [Optional] Specifies the event source. To see a list of available sources on the local computer, run Get-EventLog -List.
        /// </summary>
        public InArgument<string> Source { get; set; }
        public string Source_DisplayArg { get; set; }
        public InArgument<object> Source_Item { get; set; }
        public string Source_ItemProp { get; set; }

        /// <summary>
        /// [Optional] Specifies an array of events IDs. Only events containing these IDs are returned. To specify multiple events, use the commas to delineate between each.
        /// </summary>
        public InArgument<string> EventId { get; set; }
        public string EventId_DisplayArg { get; set; }
        public InArgument<object> EventId_Item { get; set; }
        public string EventId_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the number of events, in descending order of their time generated, that are returned. The default is all events. Possible Values: 10 - Retrieve the latest 10 log events 20 - Retrieve the latest 20 log events 30 - Retrieve the latest 30 log events 50 - Retrieve the latest 50 log events 100 - Retrieve the latest 100 log events 200 - Retrieve the latest 200 log events 300 - Retrieve the latest 300 log events 400 - Retrieve the latest 400 log events 500 - Retrieve the latest 500 log events Please note: if blank/empty, then will retrieve ALL events in the log
        /// </summary>
        public InArgument<string> Count { get; set; }
        public string Count_DisplayArg { get; set; }
        public InArgument<object> Count_Item { get; set; }
        public string Count_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the event types to retrieve. Acceptable values are Error, Warning, Information, SuccessAudit, and FailureAudit. To specify multiple events, use the commas to delineate between each.
        /// </summary>
        public InArgument<string> EventType { get; set; }
        public string EventType_DisplayArg { get; set; }
        public InArgument<object> EventType_Item { get; set; }
        public string EventType_ItemProp { get; set; }

        /// <summary>
        /// Returns an output array of event log objects. Event Log fields are Index, Time, Date, EntryType, Source, InstanceID, Timewritten, Message, Category, CategoryNumber, ReplacementStrings, Data.
        /// </summary>
        public OutArgument<IEnumerable<object>> Events { get; set; }

        /// <summary>
        /// StartDate and EndDate both default to the moment the activity is constructed. An
        /// unchanged activity therefore asks for a zero-length window fixed at design time, not at
        /// run time.
        /// </summary>
        public GetEvents()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.GetEvents_DisplayName;
            StartDate = System.DateTime.Now;
            EndDate = System.DateTime.Now;
        }

        /// <summary>
        /// Only Computer, LogName and Count are checked here. EventType is marked mandatory in its
        /// summary but is not validated.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (!string.IsNullOrEmpty(Computer_DisplayArg))
                ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetEvents_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetEvents_IP_LogName_Label, LogName_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetEvents_IP_Count_Label, Count_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(System.String), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            lstArgs.Add(new ScriptArgument("LogName", LogName_ItemProp, typeof(System.String), LogName.Get(context), LogName.Direction.ToString(), true));
            AddLinkedOjbect("LogName", LogName_Item.Get(context));
            // The dates are passed as DateTime values, not strings. The other filters go as
            // strings, so the script has to split the comma lists, such as "4001,4002" for
            // EventId.
            lstArgs.Add(new ScriptArgument("StartDate", StartDate_ItemProp, typeof(System.DateTime), StartDate.Get(context), StartDate.Direction.ToString(), true));
            AddLinkedOjbect("StartDate", StartDate_Item.Get(context));
            lstArgs.Add(new ScriptArgument("EndDate", EndDate_ItemProp, typeof(System.DateTime), EndDate.Get(context), EndDate.Direction.ToString(), true));
            AddLinkedOjbect("EndDate", EndDate_Item.Get(context));
            // Source and EventId carry false as the final flag, matching their optional status.
            // Count and EventType carry true.
            lstArgs.Add(new ScriptArgument("Source", Source_ItemProp, typeof(System.String), Source.Get(context), Source.Direction.ToString(), false));
            AddLinkedOjbect("Source", Source_Item.Get(context));
            lstArgs.Add(new ScriptArgument("EventId", EventId_ItemProp, typeof(System.String), EventId.Get(context), EventId.Direction.ToString(), false));
            AddLinkedOjbect("EventId", EventId_Item.Get(context));
            // Count is passed as text. An empty value asks for all events, while "50" asks for the
            // latest 50.
            lstArgs.Add(new ScriptArgument("Count", Count_ItemProp, typeof(System.String), Count.Get(context), Count.Direction.ToString(), true));
            AddLinkedOjbect("Count", Count_Item.Get(context));
            lstArgs.Add(new ScriptArgument("EventType", EventType_ItemProp, typeof(System.String), EventType.Get(context), EventType.Direction.ToString(), true));
            AddLinkedOjbect("EventType", EventType_Item.Get(context));
            // Events is added before Result so the runner can fill the returned entries. Both are
            // output bindings and are not linked to any item.
            lstArgs.Add(new ScriptArgument("Events", typeof(IEnumerable<object>), context, Events, false));
            lstArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, Result, false));
            ExecuteDebug(lstArgs);
        }
    }
}
