/*
 * Defines a workflow activity that passes a single VM name as a script argument to the inherited
 * ExecuteDebug. CacheMetadata requires the name through its _DisplayArg text. Execute clears the
 * run-parameter dictionary, adds the name with its item property and linked object, appends
 * Result, and hands the list on.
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
    public sealed class RemoveAllVMHardDisks : ScriptActivity
    {
        //Basic Settings

        [Description(Activity_ResourceText.RemoveAllVMHardDisks_IP_VMName_Label)]
        [Category(Activity_ResourceText.Activity_Category_Basic_Label)]
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }

        public RemoveAllVMHardDisks()
        {
            DisplayName = Activity_ResourceText.RemoveAllVMHardDisks_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The name is the only input, and an empty designer text for it is what this check
            // examines.
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveAllVMHardDisks_IP_VMName_Label, VMName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArgumentList = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Value and linked object share the name string "VMName". Changing one without the
            // other separates them.
            scriptArgumentList.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));

            // Result is last, built from the context with a false flag.
            scriptArgumentList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(scriptArgumentList);
        }
    }
}
