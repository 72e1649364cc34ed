/*
 * Workflow activity that sends one virtual hard disk path to the inherited ExecuteDebug and asks
 * for eleven outputs plus Result. The path has a display text checked in CacheMetadata, an item
 * property and a linked object. The outputs cover format, type, sizes, parent path, fragmentation
 * and attachment state. Each output's ScriptArgument is built from the context and its OutArgument
 * with the property's own type.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Gets virtual hard disc information."
    public sealed class GetVHDInformation : ScriptActivity
    {
        public InArgument<string> VHDPath { get; set; }
        public string VHDPath_DisplayArg { get; set; }
        public InArgument<object> VHDPath_Item { get; set; }
        public string VHDPath_ItemProp { get; set; }
        public OutArgument<string> VhdFormat { get; set; }
        public OutArgument<string> VhdType { get; set; }
        /// <summary>
        /// The six size outputs are Int64, matching typeof(Int64) in Execute, so values beyond the
        /// int range still fit.
        /// </summary>
        public OutArgument<Int64> FileSize { get; set; }
        public OutArgument<Int64> DiskSize { get; set; }
        public OutArgument<Int64> MinimumSize { get; set; }
        public OutArgument<Int64> LogicalSectorSize { get; set; }
        public OutArgument<Int64> PhysicalSectorSize { get; set; }
        public OutArgument<Int64> BlockSize { get; set; }
        public OutArgument<string> ParentPath { get; set; }
        /// <summary>
        /// FragmentationPercentage is an int, unlike the Int64 size outputs above it.
        /// </summary>
        public OutArgument<int> FragmentationPercentage { get; set; }
        public OutArgument<bool> Attached { get; set; }

        public GetVHDInformation()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetVHDInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the path input is checked; the outputs get no validation here.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetVHDInformation_IP_VHDPath_Label, VHDPath_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // Clearing before the path's linked object is added ensures only this run's entry is
            // present.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(String), VHDPath.Get(context), VHDPath.Direction.ToString(), true));
            // The linked object is registered under the same name as the ScriptArgument just
            // added, "VHDPath".
            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));
            listScriptArgument.Add(new ScriptArgument("VhdFormat", typeof(String), context, VhdFormat, false));
            listScriptArgument.Add(new ScriptArgument("VhdType", typeof(String), context, VhdType, false));
            listScriptArgument.Add(new ScriptArgument("FileSize", typeof(Int64), context, FileSize, false));
            listScriptArgument.Add(new ScriptArgument("DiskSize", typeof(Int64), context, DiskSize, false));
            listScriptArgument.Add(new ScriptArgument("MinimumSize", typeof(Int64), context, MinimumSize, false));
            listScriptArgument.Add(new ScriptArgument("LogicalSectorSize", typeof(Int64), context, LogicalSectorSize, false));
            listScriptArgument.Add(new ScriptArgument("PhysicalSectorSize", typeof(Int64), context, PhysicalSectorSize, false));
            listScriptArgument.Add(new ScriptArgument("BlockSize", typeof(Int64), context, BlockSize, false));
            listScriptArgument.Add(new ScriptArgument("ParentPath", typeof(String), context, ParentPath, false));
            listScriptArgument.Add(new ScriptArgument("FragmentationPercentage", typeof(int), context, FragmentationPercentage, false));
            listScriptArgument.Add(new ScriptArgument("Attached", typeof(bool), context, Attached, false));
            // Result follows the eleven disk outputs as the last argument.
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listScriptArgument);
        }
    }
}
