using System;
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using GVCommon;
using log4net;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that creates a virtual machine with startup memory, boot device, location and
    /// switch, and either a new disk of a given size or an existing disk file.
    /// </summary>
    public sealed class CreateNewVM : ScriptActivity
    {   	
        public InArgument<string> VMNAME { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VMNAME_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VMNAME_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VMNAME_ItemProp { get; set; }
        [RequiredArgument]
        public InArgument<string> OPTIONSET { get; set; }
        /// <summary>
        /// Startup memory is an int in megabytes; for example 2048 gives 2 GB.
        /// </summary>
        public InArgument<int> MEMORYSTARTUPMEGABYTES { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string MEMORYSTARTUPMEGABYTES_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> MEMORYSTARTUPMEGABYTES_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string MEMORYSTARTUPMEGABYTES_ItemProp { get; set; }
        [RequiredArgument]
        public InArgument<string> BOOTDEVICE { get; set; }
        public InArgument<string> VHDFILE { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VHDFILE_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VHDFILE_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VHDFILE_ItemProp { get; set; }
        /// <summary>
        /// Disk size is an int in gigabytes and is used when the option set asks for a new disk.
        /// </summary>
        public InArgument<int> VHDSIZEGIGABYTES { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VHDSIZEGIGABYTES_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VHDSIZEGIGABYTES_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VHDSIZEGIGABYTES_ItemProp { get; set; }
        public InArgument<string> VMPATH { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VMPATH_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VMPATH_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VMPATH_ItemProp { get; set; }
        public InArgument<string> SWITCH { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string SWITCH_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> SWITCH_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string SWITCH_ItemProp { get; set; }

        public CreateNewVM() : base()
        {
            DisplayName = Activity_ResourceText.CreateNewVM_DisplayName;
            // Defaults the option set to "Create New VHD", which the validation below keys on to
            // require a disk size.
            OPTIONSET = "Create New VHD";
        }

        /// <summary>
        /// Memory, machine name and machine path are always required; the disk checks depend on the
        /// option set and the entered size.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata) { 
            base.CacheMetadata(metadata);
            ValidateRequiredNumber(metadata, Activity_ResourceText.CreateNewVM_IP_MEMORYSTARTUPMEGABYTES_Label, this.MEMORYSTARTUPMEGABYTES_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.CreateNewVM_IP_VMNAME_Label, this.VMNAME_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.CreateNewVM_IP_VMPATH_Label, this.VMPATH_DisplayArg);
            // Compares the literal expression text, so the size check runs only when the option
            // set is the constant "Create New VHD". OPTIONSET is null-checked here, as is
            // VHDType in CreateNewVHD.
            if (OPTIONSET != null && OPTIONSET.Expression != null && "Create New VHD".Equals(OPTIONSET.Expression.ToString()))
            {
                ValidateRequiredNumber(metadata, Activity_ResourceText.CreateNewVM_IP_VHDSIZEGIGABYTES_Label, this.VHDSIZEGIGABYTES_DisplayArg);
            }
            // When a disk size has been entered, a disk file must be named as well, whatever the
            // option set is.
            if (!String.IsNullOrEmpty(this.VHDSIZEGIGABYTES_DisplayArg)) {
                ValidateRequiredString(metadata, Activity_ResourceText.CreateNewVM_IP_VHDFILE_Label, this.VHDFILE_DisplayArg);
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArguments.Add(new ScriptArgument("VMNAME", VMNAME_ItemProp, typeof(string), VMNAME.Get(context), VMNAME.Direction.ToString(), true));
            AddLinkedOjbect("VMNAME", VMNAME_Item.Get(context));
            lstArguments.Add(new ScriptArgument("OPTIONSET", typeof(string), OPTIONSET.Get(context), OPTIONSET.Direction.ToString(), true));
            // Memory and disk size are declared to the runner as int, matching their argument
            // types.
            lstArguments.Add(new ScriptArgument("MEMORYSTARTUPMEGABYTES", MEMORYSTARTUPMEGABYTES_ItemProp, typeof(int), MEMORYSTARTUPMEGABYTES.Get(context), MEMORYSTARTUPMEGABYTES.Direction.ToString(), true));
            AddLinkedOjbect("MEMORYSTARTUPMEGABYTES", MEMORYSTARTUPMEGABYTES_Item.Get(context));
            lstArguments.Add(new ScriptArgument("BOOTDEVICE", typeof(string), BOOTDEVICE.Get(context), BOOTDEVICE.Direction.ToString(), true));
            lstArguments.Add(new ScriptArgument("VHDFILE", VHDFILE_ItemProp, typeof(string), VHDFILE.Get(context), VHDFILE.Direction.ToString(), true));
            AddLinkedOjbect("VHDFILE", VHDFILE_Item.Get(context));
            lstArguments.Add(new ScriptArgument("VHDSIZEGIGABYTES", VHDSIZEGIGABYTES_ItemProp, typeof(int), VHDSIZEGIGABYTES.Get(context), VHDSIZEGIGABYTES.Direction.ToString(), true));
            AddLinkedOjbect("VHDSIZEGIGABYTES", VHDSIZEGIGABYTES_Item.Get(context));
            lstArguments.Add(new ScriptArgument("VMPATH", VMPATH_ItemProp, typeof(string), VMPATH.Get(context), VMPATH.Direction.ToString(), true));
            AddLinkedOjbect("VMPATH", VMPATH_Item.Get(context));
            lstArguments.Add(new ScriptArgument("SWITCH", SWITCH_ItemProp, typeof(string), SWITCH.Get(context), SWITCH.Direction.ToString(), true));
            AddLinkedOjbect("SWITCH", SWITCH_Item.Get(context));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstArguments);
        }
    }
}
