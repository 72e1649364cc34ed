/*
 * Workflow activity that sends a VM name and a LegacyNIC value to the inherited ExecuteDebug and
 * asks for the adapters, their count and Result. The VM name has a display text checked in
 * CacheMetadata, an item property and a linked object. LegacyNIC is a bare string argument that
 * the workflow runtime requires to be bound.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Lists network adapters associated with a VM."
    public sealed class ListVMNetworkAdapters : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        /// <summary>
        /// RequiredArgument makes the runtime refuse the activity when LegacyNIC is unbound; it is
        /// passed on as a string, not a bool.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> LegacyNIC { get; set; }
        public OutArgument<IEnumerable<object>> NICS { get; set; }
        public OutArgument<int> NICSCount { get; set; }

        public ListVMNetworkAdapters()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ListVMNetworkAdapters_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ListVMNetworkAdapters_IP_VMName_Label, VMName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // Cleared before the VMName linked object is added, so each run starts with an empty
            // dictionary.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(String), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            // LegacyNIC carries no item property or linked object, so the shorter constructor is
            // used.
            listScriptArgument.Add(new ScriptArgument("LegacyNIC", typeof(String), LegacyNIC.Get(context), LegacyNIC.Direction.ToString(), true));
            listScriptArgument.Add(new ScriptArgument("NICS", typeof(Array), context, NICS, false));
            // NICSCount is a separate int output rather than a count taken from NICS here.
            listScriptArgument.Add(new ScriptArgument("NICSCount", typeof(int), context, NICSCount, false));
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listScriptArgument);
        }
    }
}
