/*
 * Takes a virtual switch out of a resource pool, both identified by required strings, through the
 * ScriptActivity base. CacheMetadata caches the base metadata, then checks both _DisplayArg values
 * as required. Execute pairs each input with its linked _Item object, appends the int Result
 * output and hands the list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity removes the specified switch from the specified resource pool.
    /// </summary>
    public sealed class ResourcePoolRemoveSwitch : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> SwitchName { get; set; }
        public string SwitchName_DisplayArg { get; set; }
        public InArgument<object> SwitchName_Item { get; set; }
        public string SwitchName_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> ResourcePoolName { get; set; }
        public string ResourcePoolName_DisplayArg { get; set; }
        public InArgument<object> ResourcePoolName_Item { get; set; }
        public string ResourcePoolName_ItemProp { get; set; }
        public ResourcePoolRemoveSwitch()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ResourcePoolRemoveSwitch_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // After base caching, SwitchName is checked first and ResourcePoolName second, each
            // under its own localized label.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ResourcePoolRemoveSwitch_IP_SwitchName_Label, this.SwitchName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ResourcePoolRemoveSwitch_IP_ResourcePoolName_Label, this.ResourcePoolName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            // The list is built fresh per call, while m_dicRunParameters lives on the instance; it
            // is cleared next so no link from an earlier run of this activity remains.
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // The ScriptArgument key and the AddLinkedOjbect key are the same string for each
            // input, and each value is read from this context along with its direction name.
            lstArgs.Add(new ScriptArgument("SwitchName", this.SwitchName_ItemProp, typeof(string), this.SwitchName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.SwitchName.Direction), true));
            AddLinkedOjbect("SwitchName", this.SwitchName_Item.Get(context));
            lstArgs.Add(new ScriptArgument("ResourcePoolName", this.ResourcePoolName_ItemProp, typeof(string), this.ResourcePoolName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.ResourcePoolName.Direction), true));
            AddLinkedOjbect("ResourcePoolName", this.ResourcePoolName_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // ExecuteDebug receives three entries: SwitchName, ResourcePoolName, then Result.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
