using GVCommon;
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;

namespace PolicyExecutor
{
    /// <summary>
    /// Sets the DNS Scavenging on or off for the specified IP Address and also sets the necessary intervals.
    /// </summary>
    public sealed class SetDNSScavenging : ScriptActivity
    {
        /// <summary>
        /// Constructor for the activity that initializes the display name.
        /// </summary>
        public SetDNSScavenging() : base()
        {
            // Both switches default to true, so a newly dropped step turns scavenging on and
            // starts it unless the user changes them.
            DisplayName = Activity_ResourceText.SetDNSScavenging_DisplayName;
            // Assigning a bool converts it to a literal InArgument, so this default is stored with
            // the activity.
            EnableScavenging = true;
            StartScavenging = true;
        }


        /// <summary>
        /// The interval at which to scan the zone.
        /// </summary>
        public InArgument<double?> ScavengingInterval { get; set; }
        /// <summary>
        /// Displayed Input Argument as entered by user.  Used for both display and expression evaluation at runtime.
        /// </summary>
        public string ScavengingInterval_DisplayArg { get; set; }
        /// <summary>
        /// Object containing the linked item, if any.  Note that the item will not exist, if this step is run remotely.
        /// </summary>
        public InArgument<object> ScavengingInterval_Item { get; set; }
        /// <summary>
        /// Name of the property to retrieve from the linked item.
        /// </summary>
        public string ScavengingInterval_ItemProp { get; set; }

        /// <summary>
        /// Default starting number of days before a DNS resource record in a DNS zone is subject to scavenging, if it has not been refreshed.
        /// </summary>
        public InArgument<double?> DefaultNoRefreshInterval { get; set; }
        /// <summary>
        /// Displayed Input Argument as entered by user.  Used for both display and expression evaluation at runtime.
        /// </summary>
        public string DefaultNoRefreshInterval_DisplayArg { get; set; }
        /// <summary>
        /// Object containing the linked item, if any.  Note that the item will not exist, if this step is run remotely.
        /// </summary>
        public InArgument<object> DefaultNoRefreshInterval_Item { get; set; }
        /// <summary>
        /// Name of the property to retrieve from the linked item.
        /// </summary>
        public string DefaultNoRefreshInterval_ItemProp { get; set; }

        /// <summary>
        /// Default starting number of days in which the DNS resource records in a DNS zone can be refreshed before they must be scavenged.
        /// </summary>
        public InArgument<double?> DefaultRefreshInterval { get; set; }
        /// <summary>
        /// Displayed Input Argument as entered by user.  Used for both display and expression evaluation at runtime.
        /// </summary>
        public string DefaultRefreshInterval_DisplayArg { get; set; }
        /// <summary>
        /// Object containing the linked item, if any.  Note that the item will not exist, if this step is run remotely.
        /// </summary>
        public InArgument<object> DefaultRefreshInterval_Item { get; set; }
        /// <summary>
        /// Name of the property to retrieve from the linked item.
        /// </summary>
        public string DefaultRefreshInterval_ItemProp { get; set; }

        /// <summary>
        /// Option to enable or disable DNS scavenging status
        /// Default enabled
        /// </summary>
        public InArgument<bool> EnableScavenging { get; set; }
        /// <summary>
        /// Boolean that controls choice to start or stop scavenging every X days, X determined by ScavengingInterval
        /// Default to true, with ScavengingInterval inputted
        /// </summary>
        public InArgument<bool> StartScavenging { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The three intervals are optional. A blank field is accepted and reaches the script
            // as a null double?, while text that is not a number is reported here.
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.SetDNSScavenging_IP_ScavengingInterval_Label, ScavengingInterval_DisplayArg, ScavengingInterval);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.SetDNSScavenging_IP_DefaultNoRefreshInterval_Label, DefaultNoRefreshInterval_DisplayArg, DefaultNoRefreshInterval);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.SetDNSScavenging_IP_DefaultRefreshInterval_Label, DefaultRefreshInterval_DisplayArg, DefaultRefreshInterval);
        }

        /// <summary>
        /// The switches are sent first, then the three intervals, then Result. Only the intervals
        /// carry linked items and item properties.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            // The switches have no linked items and are read directly from their arguments.
            lstScriptArgs.Add(new ScriptArgument("EnableScavenging", typeof(bool), EnableScavenging.Get(context), EnableScavenging.Direction.ToString(), true));
            lstScriptArgs.Add(new ScriptArgument("StartScavenging", typeof(bool), StartScavenging.Get(context), StartScavenging.Direction.ToString(), true));
            // double? lets the script tell an empty interval (null) apart from an explicit 0.
            lstScriptArgs.Add(new ScriptArgument("ScavengingInterval", ScavengingInterval_ItemProp, typeof(double?), ScavengingInterval.Get(context), ScavengingInterval.Direction.ToString(), true));
            AddLinkedOjbect("ScavengingInterval", ScavengingInterval_Item.Get(context));
            // The no-refresh and refresh intervals are counted in days, so 7 means seven days.
            lstScriptArgs.Add(new ScriptArgument("DefaultNoRefreshInterval", DefaultNoRefreshInterval_ItemProp, typeof(double?), DefaultNoRefreshInterval.Get(context), DefaultNoRefreshInterval.Direction.ToString(), true));
            AddLinkedOjbect("DefaultNoRefreshInterval", DefaultNoRefreshInterval_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("DefaultRefreshInterval", DefaultRefreshInterval_ItemProp, typeof(double?), DefaultRefreshInterval.Get(context), DefaultRefreshInterval.Direction.ToString(), true));
            AddLinkedOjbect("DefaultRefreshInterval", DefaultRefreshInterval_Item.Get(context));
            // Result is always appended last.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }


}
