/*
 * Workflow activity that sends a VM name to the inherited ExecuteDebug and asks for a collection
 * of disk objects, a count and Result. The VM name comes with a display text checked in
 * CacheMetadata, an item property and a linked object.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Gets information about all virtual hard disks."
    public sealed class ListInformationforallVHDS : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        /// <summary>
        /// VHD holds the returned objects as IEnumerable&lt;object&gt;, and VHDCount is a separate
        /// int output rather than being derived from VHD here.
        /// </summary>
        public OutArgument<IEnumerable<object>> VHD { get; set; }
        public OutArgument<int> VHDCount { get; set; }

        public ListInformationforallVHDS()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ListInformationforallVHDS_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ListInformationforallVHDS_IP_VMName_Label, VMName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // Emptied before the linked object for VMName is added.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(String), VMName.Get(context), VMName.Direction.ToString(), true));
            // The linked object uses the same name, "VMName", as the ScriptArgument on the line
            // before.
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            listScriptArgument.Add(new ScriptArgument("VHD", typeof(IEnumerable<object>), context, VHD, false));
            listScriptArgument.Add(new ScriptArgument("VHDCount", typeof(int), context, VHDCount, false));
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listScriptArgument);
        }
    }
}
