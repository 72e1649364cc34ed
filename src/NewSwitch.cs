using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity creates new switch according to specified parameters
    /// </summary>
    public sealed class NewSwitch : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> Name { get; set; }
        /// <summary>
        /// Name, NetAdapterName and MinimumBandwidthMode are required at design time.
        /// </summary>
        public string Name_DisplayArg { get; set; }
        public InArgument<object> Name_Item { get; set; }
        public string Name_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> NetAdapterName { get; set; }
        public string NetAdapterName_DisplayArg { get; set; }
        public InArgument<object> NetAdapterName_Item { get; set; }
        public string NetAdapterName_ItemProp { get; set; }
        /// <summary>
        /// RequiredArgument makes the workflow runtime demand a binding; the constructor default
        /// satisfies it.
        /// </summary>
        [RequiredArgument]
        // Define an activity input arguments of type bool
        public InArgument<bool> AllowManagementOS { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> MinimumBandwidthMode { get; set; }
        /// <summary>
        /// MinimumBandwidthMode is required, and its item object is linked in Execute.
        /// </summary>
        public string MinimumBandwidthMode_DisplayArg { get; set; }
        public InArgument<object> MinimumBandwidthMode_Item { get; set; }
        public string MinimumBandwidthMode_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> Notes { get; set; }
        /// <summary>
        /// Notes is optional, and it is the only input added with a false final flag.
        /// </summary>
        public string Notes_DisplayArg { get; set; }
        public InArgument<object> Notes_Item { get; set; }
        public string Notes_ItemProp { get; set; }
        /// <summary>
        /// Sets AllowManagementOS to true by default, so a new switch allows the management OS
        /// unless this is changed.
        /// </summary>
        public NewSwitch()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.NewSwitch_DisplayName;
            // Initialize activity input parameters
            this.AllowManagementOS = true;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata is processed first, then the three required string checks.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.NewSwitch_IP_Name_Label, this.Name_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.NewSwitch_IP_NetAdapterName_Label, this.NetAdapterName_DisplayArg);
            // An empty bandwidth mode fails validation before any script runs.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.NewSwitch_IP_MinimumBandwidthMode_Label, this.MinimumBandwidthMode_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // Name and NetAdapterName are each linked under the same key as their argument.
            lstArgs.Add(new ScriptArgument("Name", this.Name_ItemProp, typeof(string), this.Name.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Name.Direction), true));
            AddLinkedOjbect("Name", this.Name_Item.Get(context));
            lstArgs.Add(new ScriptArgument("NetAdapterName", this.NetAdapterName_ItemProp, typeof(string), this.NetAdapterName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.NetAdapterName.Direction), true));
            AddLinkedOjbect("NetAdapterName", this.NetAdapterName_Item.Get(context));
            // Added without an ItemProp and without a linked object.
            lstArgs.Add(new ScriptArgument("AllowManagementOS", typeof(string), this.AllowManagementOS.Get(context), Enum.GetName(typeof(ArgumentDirection), this.AllowManagementOS.Direction), true));
            // Mode is passed with its ItemProp and linked.
            lstArgs.Add(new ScriptArgument("MinimumBandwidthMode", this.MinimumBandwidthMode_ItemProp, typeof(string), this.MinimumBandwidthMode.Get(context), Enum.GetName(typeof(ArgumentDirection), this.MinimumBandwidthMode.Direction), true));
            AddLinkedOjbect("MinimumBandwidthMode", this.MinimumBandwidthMode_Item.Get(context));
            // The false flag here is the only difference from the other inputs; Notes is never
            // validated.
            lstArgs.Add(new ScriptArgument("Notes", this.Notes_ItemProp, typeof(string), this.Notes.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Notes.Direction), false));
            AddLinkedOjbect("Notes", this.Notes_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // Result is added last, after all inputs.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
