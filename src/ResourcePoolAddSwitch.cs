/*
 * Adds a virtual switch to a resource pool, both named by required strings, through the
 * ScriptActivity base. CacheMetadata checks SwitchName and ResourcePoolName as required after base
 * caching. Execute lists each as a ScriptArgument with its linked _Item object, adds the int
 * Result output and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity adds the specified switch to the specified resource pool
    /// </summary>
    public sealed class ResourcePoolAddSwitch : ScriptActivity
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
        public ResourcePoolAddSwitch()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ResourcePoolAddSwitch_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The validation order is SwitchName, then ResourcePoolName, each checked under its
            // own label.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ResourcePoolAddSwitch_IP_SwitchName_Label, this.SwitchName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ResourcePoolAddSwitch_IP_ResourcePoolName_Label, this.ResourcePoolName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            // The list is rebuilt on each Execute; m_dicRunParameters, an instance field, is
            // cleared next so that links from an earlier run do not remain.
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // Each value is read from this context with its declared type and direction name, and
            // its _Item is linked under the same key.
            lstArgs.Add(new ScriptArgument("SwitchName", this.SwitchName_ItemProp, typeof(string), this.SwitchName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.SwitchName.Direction), true));
            AddLinkedOjbect("SwitchName", this.SwitchName_Item.Get(context));
            lstArgs.Add(new ScriptArgument("ResourcePoolName", this.ResourcePoolName_ItemProp, typeof(string), this.ResourcePoolName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.ResourcePoolName.Direction), true));
            AddLinkedOjbect("ResourcePoolName", this.ResourcePoolName_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // Three entries reach ExecuteDebug: SwitchName, ResourcePoolName and Result.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
