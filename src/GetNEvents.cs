using System;
using System.Collections.Generic;
using System.Activities;
using System.ServiceProcess;
using System.Security.Principal;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that returns the newest N entries of one log. It takes no date, source or
    /// type filters.
    /// </summary>
    public sealed class GetNEvents : ScriptActivity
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
        /// [Mandatory] Specifies the number of events, in descending order of their time generated, that are returned. The default is all events. Possible Values: 10 - Retrieve the latest 10 log events 20 - Retrieve the latest 20 log events 30 - Retrieve the latest 30 log events 50 - Retrieve the latest 50 log events 100 - Retrieve the latest 100 log events 200 - Retrieve the latest 200 log events 300 - Retrieve the latest 300 log events 400 - Retrieve the latest 400 log events 500 - Retrieve the latest 500 log events Please note: if blank/empty, then will retrieve ALL events in the log
        /// </summary>
        public InArgument<string> Count { get; set; }
        public string Count_DisplayArg { get; set; }
        public InArgument<object> Count_Item { get; set; }
        public string Count_ItemProp { get; set; }

        /// <summary>
        /// Returns an output array of event log objects. Event Log fields are Index, Time, Date, EntryType, Source, InstanceID, Timewritten, Message, Category, CategoryNumber, ReplacementStrings, Data.
        /// </summary>
        public OutArgument<IEnumerable<object>> Events { get; set; }

        public GetNEvents()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.GetNEvents_DisplayName;
        }

        /// <summary>
        /// Count is required in the designer, even though its summary says an empty value means all
        /// events.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (!string.IsNullOrEmpty(Computer_DisplayArg))
                ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetNEvents_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetNEvents_IP_LogName_Label, LogName_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetNEvents_IP_Count_Label, Count_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(System.String), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            lstArgs.Add(new ScriptArgument("LogName", LogName_ItemProp, typeof(System.String), LogName.Get(context), LogName.Direction.ToString(), true));
            AddLinkedOjbect("LogName", LogName_Item.Get(context));
            // Count goes to the script as a string, not a number, so a value such as "100" is
            // passed on unparsed.
            lstArgs.Add(new ScriptArgument("Count", Count_ItemProp, typeof(System.String), Count.Get(context), Count.Direction.ToString(), true));
            AddLinkedOjbect("Count", Count_Item.Get(context));
            lstArgs.Add(new ScriptArgument("Events", typeof(IEnumerable<object>), context, Events, false));
            lstArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, Result, false));
            ExecuteDebug(lstArgs);
        }
    }
}
