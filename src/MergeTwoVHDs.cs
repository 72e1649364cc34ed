/*
 * Workflow activity that sends two virtual hard disk paths to the inherited ExecuteDebug and asks
 * only for Result. Both paths follow the same pattern: a display text checked in CacheMetadata, an
 * item property in the ScriptArgument, and a linked object registered under the argument's name.
 * The first path is added before the second, and the script receives them in that order.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Merges two virtual hard disks."
    public sealed class MergeTwoVHDs : ScriptActivity
    {
        public InArgument<string> VHDPath1 { get; set; }
        public string VHDPath1_DisplayArg { get; set; }
        public InArgument<object> VHDPath1_Item { get; set; }
        public string VHDPath1_ItemProp { get; set; }
        public InArgument<string> VHDPath2AndDestination { get; set; }
        public string VHDPath2AndDestination_DisplayArg { get; set; }
        public InArgument<object> VHDPath2AndDestination_Item { get; set; }
        public string VHDPath2AndDestination_ItemProp { get; set; }

        public MergeTwoVHDs()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.MergeTwoVHDs_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Each path is checked on its own with its own label, so an empty first path and an
            // empty second path are checked and labelled separately.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.MergeTwoVHDs_IP_VHDPath1_Label, VHDPath1_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.MergeTwoVHDs_IP_VHDPath2AndDestination_Label, VHDPath2AndDestination_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // The dictionary is emptied before either path's linked object is added.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("VHDPath1", VHDPath1_ItemProp, typeof(String), VHDPath1.Get(context), VHDPath1.Direction.ToString(), true));
            AddLinkedOjbect("VHDPath1", VHDPath1_Item.Get(context));
            listScriptArgument.Add(new ScriptArgument("VHDPath2AndDestination", VHDPath2AndDestination_ItemProp, typeof(String), VHDPath2AndDestination.Get(context), VHDPath2AndDestination.Direction.ToString(), true));
            // The second linked object is registered under "VHDPath2AndDestination", the same name
            // as its ScriptArgument.
            AddLinkedOjbect("VHDPath2AndDestination", VHDPath2AndDestination_Item.Get(context));
            // Result is the only output, so the activity returns no data about the merged disk.
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listScriptArgument);
        }
    }
}
