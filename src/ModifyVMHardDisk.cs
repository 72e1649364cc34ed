/*
 * Defines a workflow activity that sends a virtual machine name, current and target controller
 * details, a file path, a disk number and a resource pool name as script arguments to the
 * inherited ExecuteDebug. Every input uses the four-member layout of value, _DisplayArg, _Item and
 * _ItemProp. CacheMetadata requires the VM name and checks the four controller numbers. Execute
 * clears the run-parameter dictionary, builds one ScriptArgument and one linked object per input
 * in declaration order, appends Result, and hands the list on.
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
    /// <summary>
    /// Sealed ScriptActivity under the SCVMM category. None of its arguments carries
    /// RequiredArgument, so all requirements come from CacheMetadata.
    /// </summary>
    [Designer(typeof(ActivityDesignerCommon))]
    [CategoryForActivity(GVCommon.ActivityCategory.VirtualServerManagement, GVCommon.ActivitySubCategory.SCVMM)]
    public sealed class ModifyVMHardDisk : ScriptActivity
    {
        //Basic Settings

        [Description(Activity_ResourceText.ModifyVMHardDisk_IP_VMName_Label)]
        [Category(Activity_ResourceText.Activity_Category_Basic_Label)]
        public InArgument<string> VMName { get; set; }

        /// <summary>
        /// Read only by CacheMetadata, which requires this text. The run-time value travels through
        /// VMName, VMName_Item and VMName_ItemProp.
        /// </summary>
        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }


        [Description(Activity_ResourceText.ModifyVMHardDisk_IP_ControllerType_Label)]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        public InArgument<string> ControllerType { get; set; }

        public string ControllerType_DisplayArg { get; set; }

        public InArgument<object> ControllerType_Item { get; set; }

        public string ControllerType_ItemProp { get; set; }


        /// <summary>
        /// Nullable number. ValidateNotRequiredNumber checks it together with its _DisplayArg, and
        /// Execute sends it typed as double?.
        /// </summary>
        [Description(Activity_ResourceText.ModifyVMHardDisk_IP_ControllerNumber_Label)]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        public InArgument<double?> ControllerNumber { get; set; }

        public string ControllerNumber_DisplayArg { get; set; }

        public InArgument<object> ControllerNumber_Item { get; set; }

        public string ControllerNumber_ItemProp { get; set; }


        [Description(Activity_ResourceText.ModifyVMHardDisk_IP_ControllerLocation_Label)]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        public InArgument<double?> ControllerLocation { get; set; }

        public string ControllerLocation_DisplayArg { get; set; }

        public InArgument<object> ControllerLocation_Item { get; set; }

        public string ControllerLocation_ItemProp { get; set; }


        /// <summary>
        /// The TO-prefixed trio mirrors ControllerType, ControllerNumber and ControllerLocation.
        /// Each is sent under its own name, so the script receives both sets side by side.
        /// </summary>
        [Description(Activity_ResourceText.ModifyVMHardDisk_IP_TOControllerType_Label)]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        public InArgument<string> TOControllerType { get; set; }

        public string TOControllerType_DisplayArg { get; set; }

        public InArgument<object> TOControllerType_Item { get; set; }

        public string TOControllerType_ItemProp { get; set; }


        [Description(Activity_ResourceText.ModifyVMHardDisk_IP_TOControllerNumber_Label)]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        public InArgument<double?> TOControllerNumber { get; set; }

        public string TOControllerNumber_DisplayArg { get; set; }

        public InArgument<object> TOControllerNumber_Item { get; set; }

        public string TOControllerNumber_ItemProp { get; set; }


        [Description(Activity_ResourceText.ModifyVMHardDisk_IP_TOControllerLocation_Label)]
        [Category(Activity_ResourceText.Activity_Category_Option_Label)]
        public InArgument<double?> TOControllerLocation { get; set; }

        public string TOControllerLocation_DisplayArg { get; set; }

        public InArgument<object> TOControllerLocation_Item { get; set; }

        public string TOControllerLocation_ItemProp { get; set; }

        /// <summary>
        /// Has a description but no Category attribute, unlike the arguments above. The same holds
        /// for Disknumber.
        /// </summary>
        [Description(Activity_ResourceText.Activity_FILE_PATH_Label)]
        public InArgument<string> FILEPATH { get; set; }

        public string FILEPATH_DisplayArg { get; set; }

        public InArgument<object> FILEPATH_Item { get; set; }

        public string FILEPATH_ItemProp { get; set; }

        /// <summary>
        /// Nullable number like the controller fields, but CacheMetadata does not check it.
        /// </summary>
        [Description(Activity_ResourceText.Activity_Disknumer_Label)]
        public InArgument<double?> Disknumber { get; set; }

        public string Disknumber_DisplayArg { get; set; }

        public InArgument<object> Disknumber_Item { get; set; }

        public string Disknumber_ItemProp { get; set; }


        /// <summary>
        /// Placed in the category from ModifyVMHardDisk_Category_Output_Label, yet declared as an
        /// InArgument and sent like every other input.
        /// </summary>
        [Description(Activity_ResourceText.ModifyVMHardDisk_IP_ResourcePoolName_Label)]
        [Category(Activity_ResourceText.ModifyVMHardDisk_Category_Output_Label)]
        public InArgument<string> ResourcePoolName { get; set; }

        public string ResourcePoolName_DisplayArg { get; set; }

        public InArgument<object> ResourcePoolName_Item { get; set; }

        public string ResourcePoolName_ItemProp { get; set; }

        /// <summary>
        /// Sets only the display name. Every argument starts as null.
        /// </summary>
        public ModifyVMHardDisk()
        {
            DisplayName = Activity_ResourceText.ModifyVMHardDisk_DisplayName;
        }

        /// <summary>
        /// Inspects only configuration, before any value exists, so the checks use the _DisplayArg
        /// texts.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // VMName is the only input that must be given. All the others may stay empty.
            ValidateRequiredString(metadata, Activity_ResourceText.ModifyVMHardDisk_IP_VMName_Label, VMName_DisplayArg);

            // The four controller numbers are checked with ValidateNotRequiredNumber. Disknumber,
            // also double?, gets no such check.
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.ModifyVMHardDisk_IP_ControllerLocation_Label, ControllerLocation_DisplayArg, ControllerLocation);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.ModifyVMHardDisk_IP_ControllerNumber_Label, ControllerNumber_DisplayArg, ControllerNumber);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.ModifyVMHardDisk_IP_TOControllerLocation_Label, TOControllerLocation_DisplayArg, TOControllerLocation);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.ModifyVMHardDisk_IP_TOControllerNumber_Label, TOControllerNumber_DisplayArg, TOControllerNumber);
        }
        
        /// <summary>
        /// Adds the entries in declaration order, each with an AddLinkedOjbect call under the same
        /// name, then appends Result and runs ExecuteDebug.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {

            List<ScriptArgument> scriptArgumentList = new List<ScriptArgument>();

            // Clears the inherited dictionary so that linked objects from an earlier run of this
            // instance do not remain.
            m_dicRunParameters.Clear();

            // Entry fields: name string, item property, declared type, value read now, direction
            // text ("In") and a flag that is true for every input.
            scriptArgumentList.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));

            AddLinkedOjbect("VMName", VMName_Item.Get(context));


            // ControllerType and TOControllerType register their _Item properties through
            // AddLinkedOjbect like the other fields.
            scriptArgumentList.Add(new ScriptArgument("ControllerType", ControllerType_ItemProp, typeof(string), ControllerType.Get(context), ControllerType.Direction.ToString(), true));

            AddLinkedOjbect("ControllerType", ControllerType_Item.Get(context));

            // Typed double?, so an unset number is passed as null rather than zero.
            scriptArgumentList.Add(new ScriptArgument("ControllerNumber", ControllerNumber_ItemProp, typeof(double?), ControllerNumber.Get(context), ControllerNumber.Direction.ToString(), true));

            AddLinkedOjbect("ControllerNumber", ControllerNumber_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("ControllerLocation", ControllerLocation_ItemProp, typeof(double?), ControllerLocation.Get(context), ControllerLocation.Direction.ToString(), true));

            AddLinkedOjbect("ControllerLocation", ControllerLocation_Item.Get(context));


            // Target controller entries follow the source ones. The name strings distinguish them,
            // so they must stay distinct.
            scriptArgumentList.Add(new ScriptArgument("TOControllerType", TOControllerType_ItemProp, typeof(string), TOControllerType.Get(context), TOControllerType.Direction.ToString(), true));

            AddLinkedOjbect("TOControllerType", TOControllerType_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("TOControllerNumber", TOControllerNumber_ItemProp, typeof(double?), TOControllerNumber.Get(context), TOControllerNumber.Direction.ToString(), true));

            AddLinkedOjbect("TOControllerNumber", TOControllerNumber_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("TOControllerLocation", TOControllerLocation_ItemProp, typeof(double?), TOControllerLocation.Get(context), TOControllerLocation.Direction.ToString(), true));

            AddLinkedOjbect("TOControllerLocation", TOControllerLocation_Item.Get(context));

            // The name string "FILEPATH" matches the property name exactly, including its
            // capitals.
            scriptArgumentList.Add(new ScriptArgument("FILEPATH", FILEPATH_ItemProp, typeof(string), FILEPATH.Get(context), FILEPATH.Direction.ToString(), true));

            AddLinkedOjbect("FILEPATH", FILEPATH_Item.Get(context));


            scriptArgumentList.Add(new ScriptArgument("Disknumber", Disknumber_ItemProp, typeof(double?), Disknumber.Get(context), Disknumber.Direction.ToString(), true));

            AddLinkedOjbect("Disknumber", Disknumber_Item.Get(context));

            scriptArgumentList.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));

            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));

            // Always last. It is built from the context and the inherited Result, and it is the
            // only entry with a false flag.
            scriptArgumentList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // Passes the list in the order built above.
            ExecuteDebug(scriptArgumentList);
        }
    }
}
