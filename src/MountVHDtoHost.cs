/*
 * Defines a workflow activity that passes a VHD path and two mount flags as script arguments to
 * the inherited ExecuteDebug. VHDPath uses the value, _DisplayArg, _Item and _ItemProp layout and
 * must be given. The flags are single bool arguments. Execute clears the run-parameter dictionary,
 * adds the path with its linked object, the two flags and Result, and hands the list on.
 */
#region Using Directives

using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using GVCommon;
using log4net;

#endregion

namespace PolicyExecutor
{
    [Designer(typeof(ActivityDesignerCommon))]
    [CategoryForActivity(GVCommon.ActivityCategory.VirtualServerManagement, GVCommon.ActivitySubCategory.SCVMM)]
    public sealed class MountVHDtoHost : ScriptActivity
    {
        //Basic Settings

        [Description(Activity_ResourceText.MountVHDtoHost_IP_VHDPath_Label)]
        [Category(Activity_ResourceText.Activity_Category_Basic_Label)]
        public InArgument<string> VHDPath { get; set; }

        public string VHDPath_DisplayArg { get; set; }

        public InArgument<object> VHDPath_Item { get; set; }

        public string VHDPath_ItemProp { get; set; }

        /// <summary>
        /// DefaultValue on NoDriveLetter and ReadOnly only informs designers. The constructor
        /// assigns neither, so both start null.
        /// </summary>
        [DefaultValue(typeof(bool), "false")]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        [Description(Activity_ResourceText.MountVHDtoHost_IP_NoDriveLetter_Label)]
        public InArgument<bool> NoDriveLetter { get; set; }

        [DefaultValue(typeof(bool), "true")]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        [Description(Activity_ResourceText.MountVHDtoHost_IP_ReadOnly_Label)]
        public InArgument<bool> ReadOnly { get; set; }

        public MountVHDtoHost()
        {
            DisplayName = Activity_ResourceText.MountVHDtoHost_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Only VHDPath is validated. The flags have no check here.
            ValidateRequiredString(metadata, Activity_ResourceText.MountVHDtoHost_IP_VHDPath_Label, VHDPath_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            List<ScriptArgument> scriptArgumentList = new List<ScriptArgument>();

            // Clears the inherited dictionary before this run's linked object is added.
            m_dicRunParameters.Clear();


            scriptArgumentList.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(string), VHDPath.Get(context), VHDPath.Direction.ToString(), true));

            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));

            // The flags use the overload without an item property and get no AddLinkedOjbect call.
            scriptArgumentList.Add(new ScriptArgument("NoDriveLetter", typeof(bool), NoDriveLetter.Get(context), NoDriveLetter.Direction.ToString(), true));

            scriptArgumentList.Add(new ScriptArgument("ReadOnly", typeof(bool), ReadOnly.Get(context), ReadOnly.Direction.ToString(), true));

            // Result is last, built from the context with a false flag.
            scriptArgumentList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(scriptArgumentList);
        }
    }
}
