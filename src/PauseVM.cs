/*
 * Pauses one virtual machine named by a required VMName, which is passed to the ScriptActivity
 * base as a single string argument with its linked _Item object.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity pauses the specified virtual machine
    /// </summary>
    public sealed class PauseVM : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        public PauseVM()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.PauseVM_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata is cached first; then VMName_DisplayArg is checked as required under
            // the PauseVM label.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.PauseVM_IP_VMName_Label, this.VMName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            // m_dicRunParameters is cleared on every Execute before the link is added, so nothing
            // from an earlier run of this instance remains in it.
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // VMName and its _Item object share the key VMName.
            lstArgs.Add(new ScriptArgument("VMName", this.VMName_ItemProp, typeof(string), this.VMName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.VMName.Direction), true));
            AddLinkedOjbect("VMName", this.VMName_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // The list holds two entries, VMName then Result.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
