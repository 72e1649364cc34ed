using System;
using System.Collections.Generic;
using System.Activities;
using System.ServiceProcess;
using System.Security.Principal;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that sets how many days a log keeps entries, and what happens when the log
    /// is full.
    /// </summary>
    public sealed class SetEventLogRetention : ScriptActivity
    {
        /// <summary>
        /// [Optional] Specifies the computer on which you want to set the event log retention. The value of this parameter can be either a Fully Qualified Domain Name (FQDN) or an IP address. If you do not specify a value for the ComputerName parameter, the local computer is used by default.
        /// </summary>
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the name of the log file for classic event log files. If a file with this name is not registered to receive events, an error is returned.
        /// </summary>
        public InArgument<string> LogName { get; set; }
        public string LogName_DisplayArg { get; set; }
        public InArgument<object> LogName_Item { get; set; }
        public string LogName_ItemProp { get; set; }

        /// <summary>
        /// The retention period is held as a double and passed as System.Double, so it is not
        /// rounded to whole days here.
        /// </summary>
        public InArgument<double> RetainDays { get; set; }
        public string RetainDays_DisplayArg { get; set; }
        public InArgument<object> RetainDays_Item { get; set; }
        public string RetainDays_ItemProp { get; set; }

        /// <summary>
        /// This parameter has no display, item or item-property companions, so it cannot be linked
        /// to an object and is not validated.
        /// </summary>
        public InArgument<string> MaximumEventLogAction { get; set; }

        public SetEventLogRetention()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.SetEventLogRetention_DisplayName;
            LogName_DisplayArg = string.Empty;
            // The designer text starts at "0" so the number check in CacheMetadata has a value to
            // parse before the user types one.
            RetainDays_DisplayArg = "0";    // default
        }
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (!string.IsNullOrEmpty(Computer_DisplayArg))
                ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.SetEventLogRetention_IP_LogName_Label, LogName_DisplayArg);
            // Checks both the designer text and the bound argument as a number, unlike the string
            // checks above.
            ValidateRequiredNumber(metadata, ValnoLix.Activity_ResourceText.SetEventLogRetention_IP_RetainDays_Label, RetainDays_DisplayArg, RetainDays);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(System.String), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            lstArgs.Add(new ScriptArgument("LogName", LogName_ItemProp, typeof(System.String), LogName.Get(context), LogName.Direction.ToString(), true));
            AddLinkedOjbect("LogName", LogName_Item.Get(context));
            lstArgs.Add(new ScriptArgument("RetainDays", RetainDays_ItemProp, typeof(System.Double), RetainDays.Get(context), RetainDays.Direction.ToString(), true));
            AddLinkedOjbect("RetainDays", RetainDays_Item.Get(context));
            // Passed straight from its argument with no linked object. A null value reaches the
            // script as is.
            lstArgs.Add(new ScriptArgument("MaximumEventLogAction", typeof(System.String), MaximumEventLogAction.Get(context), MaximumEventLogAction.Direction.ToString(), true));
            lstArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, Result, false));
            ExecuteDebug(lstArgs);
        }
    }
}
