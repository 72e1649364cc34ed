/*
 * Changes an existing virtual switch by passing a required Name and several optional settings to
 * the ScriptActivity base. Most inputs come with _DisplayArg, _Item and _ItemProp members and are
 * linked by key in Execute. Type and AllowManagementOS are plain InArguments, passed without an
 * _ItemProp and with no linked object. CacheMetadata makes NetAdapterInterfaceDescription required
 * only when Type is set to External at design time. Execute lists the inputs in declaration order,
 * then Result, and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity modifies the specified switch according to specified parameters
    /// </summary>
    public sealed class ModifySwitch : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> Name { get; set; }
        public string Name_DisplayArg { get; set; }
        public InArgument<object> Name_Item { get; set; }
        public string Name_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> Type { get; set; }
        // Define an activity input arguments of type double
        public InArgument<Nullable<double>> DefaultFlowMinBandwidthAbsolute { get; set; }
        public string DefaultFlowMinBandwidthAbsolute_DisplayArg { get; set; }
        public InArgument<object> DefaultFlowMinBandwidthAbsolute_Item { get; set; }
        public string DefaultFlowMinBandwidthAbsolute_ItemProp { get; set; }
        // Define an activity input arguments of type double
        public InArgument<Nullable<double>> DefaultFlowMinBandwidthWeight { get; set; }
        public string DefaultFlowMinBandwidthWeight_DisplayArg { get; set; }
        public InArgument<object> DefaultFlowMinBandwidthWeight_Item { get; set; }
        public string DefaultFlowMinBandwidthWeight_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> NetAdapterInterfaceDescription { get; set; }
        public string NetAdapterInterfaceDescription_DisplayArg { get; set; }
        public InArgument<object> NetAdapterInterfaceDescription_Item { get; set; }
        public string NetAdapterInterfaceDescription_ItemProp { get; set; }
        // Define an activity input arguments of type Nullable<bool>
        public InArgument<Nullable<bool>> AllowManagementOS { get; set; }

        public ModifySwitch()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ModifySwitch_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Name is always checked as required; the two bandwidth numbers are optional and are
            // checked as numbers together with their InArguments.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ModifySwitch_IP_Name_Label, this.Name_DisplayArg);
            // Validate not required numeric arguments
            ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.ModifySwitch_IP_DefaultFlowMinBandwidthWeight_Label, this.DefaultFlowMinBandwidthWeight_DisplayArg, this.DefaultFlowMinBandwidthWeight);
            ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.ModifySwitch_IP_DefaultFlowMinBandwidthAbsolute_Label, this.DefaultFlowMinBandwidthAbsolute_DisplayArg, this.DefaultFlowMinBandwidthAbsolute);

            // The guard stops on an unset Type, a Type with no expression, or empty expression
            // text; in each case no adapter description is demanded.
            if (this.Type != null && this.Type.Expression != null && !string.IsNullOrEmpty(this.Type.Expression.ToString()))
            {
                // The comparison is exact and case-sensitive: expression text External makes
                // NetAdapterInterfaceDescription required, while external or any other text adds
                // no requirement.
                if ("External".Equals(this.Type.Expression.ToString()))
                {
                    ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ModifySwitch_IP_NetAdapterInterfaceDescription_Label, this.NetAdapterInterfaceDescription_DisplayArg);
                 
                }
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            // After the clear below, four AddLinkedOjbect calls follow: Name, the two bandwidth
            // values and the adapter description.
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("Name", this.Name_ItemProp, typeof(string), this.Name.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Name.Direction), true));
            AddLinkedOjbect("Name", this.Name_Item.Get(context));
            // Type uses the ScriptArgument overload without an _ItemProp and gets no
            // AddLinkedOjbect call, as it has no _Item member; its value is read straight from
            // this context.
            lstArgs.Add(new ScriptArgument("Type", typeof(string), this.Type.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Type.Direction), true));
            // The bandwidth values keep Nullable<double> as their declared type, so an absent
            // value can be passed rather than forced to a number.
            lstArgs.Add(new ScriptArgument("DefaultFlowMinBandwidthAbsolute", this.DefaultFlowMinBandwidthAbsolute_ItemProp, typeof(Nullable<double>), this.DefaultFlowMinBandwidthAbsolute.Get(context), Enum.GetName(typeof(ArgumentDirection), this.DefaultFlowMinBandwidthAbsolute.Direction), true));
            AddLinkedOjbect("DefaultFlowMinBandwidthAbsolute", this.DefaultFlowMinBandwidthAbsolute_Item.Get(context));
            lstArgs.Add(new ScriptArgument("DefaultFlowMinBandwidthWeight", this.DefaultFlowMinBandwidthWeight_ItemProp, typeof(Nullable<double>), this.DefaultFlowMinBandwidthWeight.Get(context), Enum.GetName(typeof(ArgumentDirection), this.DefaultFlowMinBandwidthWeight.Direction), true));
            AddLinkedOjbect("DefaultFlowMinBandwidthWeight", this.DefaultFlowMinBandwidthWeight_Item.Get(context));
            lstArgs.Add(new ScriptArgument("NetAdapterInterfaceDescription", this.NetAdapterInterfaceDescription_ItemProp, typeof(string), this.NetAdapterInterfaceDescription.Get(context), Enum.GetName(typeof(ArgumentDirection), this.NetAdapterInterfaceDescription.Direction), true));
            AddLinkedOjbect("NetAdapterInterfaceDescription", this.NetAdapterInterfaceDescription_Item.Get(context));
            // AllowManagementOS is a Nullable<bool>, so it can be true, false or unset; like Type,
            // it goes in without an _ItemProp or a linked object.
            lstArgs.Add(new ScriptArgument("AllowManagementOS", typeof(Nullable<bool>), this.AllowManagementOS.Get(context), Enum.GetName(typeof(ArgumentDirection), this.AllowManagementOS.Direction), true));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // ExecuteDebug receives seven entries: Name, Type, the two bandwidth values, the
            // adapter description, AllowManagementOS and Result.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
