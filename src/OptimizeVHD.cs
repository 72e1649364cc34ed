/*
 * Defines a workflow activity that passes a VHD path and an optimize mode as script arguments to
 * the inherited ExecuteDebug. VHDPath uses the value, _DisplayArg, _Item and _ItemProp layout and
 * is required in CacheMetadata. OptimizeMode is a single required argument. Execute clears the
 * run-parameter dictionary, adds both entries and Result, and hands the list on.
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
    public sealed class OptimizeVHD : ScriptActivity
    {
        //Basic Settings

        [Description(Activity_ResourceText.OptimizeVHD_IP_VHDPath_Label)]
        [Category(Activity_ResourceText.Activity_Category_Basic_Label)]
        public InArgument<string> VHDPath { get; set; }

        public string VHDPath_DisplayArg { get; set; }

        public InArgument<object> VHDPath_Item { get; set; }

        public string VHDPath_ItemProp { get; set; }

        /// <summary>
        /// RequiredArgument makes the workflow runtime report an error when this argument is
        /// unbound. DefaultValue("Full") only informs designers and does not assign a value.
        /// </summary>
        [DefaultValue("Full")]
        [RequiredArgument]
        [Description(Activity_ResourceText.OptimizeVHD_IP_OptimizeMode_Label)]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        public InArgument<string> OptimizeMode { get; set; }

        public OptimizeVHD()
        {
            DisplayName = Activity_ResourceText.OptimizeVHD_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The path is checked through its designer text, since OptimizeMode is already covered
            // by RequiredArgument.
            ValidateRequiredString(metadata, Activity_ResourceText.OptimizeVHD_IP_VHDPath_Label, VHDPath_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            List<ScriptArgument> scriptArgumentList = new List<ScriptArgument>();

            m_dicRunParameters.Clear();


            scriptArgumentList.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(string), VHDPath.Get(context), VHDPath.Direction.ToString(), true));

            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));

            // Has no _Item companion, so it uses the overload without an item property and no
            // linked object.
            scriptArgumentList.Add(new ScriptArgument("OptimizeMode", typeof(string), OptimizeMode.Get(context), OptimizeMode.Direction.ToString(), true));

            // Result is last, built from the context with a false flag.
            scriptArgumentList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(scriptArgumentList);
        }
    }
}
