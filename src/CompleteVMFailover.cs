using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity Completes the VM  On-demand Live Failover of a protected
    /// virtual machine. This commits the most recently created Hyper-V snapshot
    /// to the primary virtual machine.
    /// </summary>
    public sealed class CompleteVMFailover : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> VMName { get; set; }
        /// <summary>
        /// Design-time text for VMName; CacheMetadata validates this string rather than the runtime
        /// value, so a required check passes whenever the designer shows something here.
        /// </summary>
        public string VMName_DisplayArg { get; set; }
        /// <summary>
        /// Optional object linked to VMName; its value is read at run time and handed to
        /// AddLinkedOjbect under the same key.
        /// </summary>
        public InArgument<object> VMName_Item { get; set; }
        /// <summary>
        /// Property name passed with VMName to ScriptArgument, alongside the evaluated string.
        /// </summary>
        public string VMName_ItemProp { get; set; }
        public CompleteVMFailover()
        {
            // Display name comes from the resource table, so the designer label follows the
            // resource text.
            this.DisplayName = GVCommon.Activity_ResourceText.CompleteVMFailover_Desc;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata runs first so the argument registration it does is in place before the
            // extra validation is added.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.CompleteVMFailover_IP_VMName_Label, this.VMName_DisplayArg);
        }
        /// <summary>
        /// Builds the argument list in a fixed order, inputs then Result, and hands it to
        /// ExecuteDebug.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // The direction is sent as the enum name text, for example "In", not as the numeric
            // value.
            lstArgs.Add(new ScriptArgument("VMName", this.VMName_ItemProp, typeof(string), this.VMName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.VMName.Direction), true));
            // The key here must match the ScriptArgument name "VMName" so the linked object pairs
            // with the right argument.
            AddLinkedOjbect("VMName", this.VMName_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // Result is the last entry, added after every input.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
