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
    /// Workflow step that attaches a virtual disk file to a virtual machine on a chosen controller,
    /// optionally from a named resource pool.
    /// </summary>
    public sealed class AddVHDToVM : ScriptActivity
    {   	
        public InArgument<string> VMName { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VMName_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VMName_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VMName_ItemProp { get; set; }
        [RequiredArgument]
        public InArgument<string> ControllerType { get; set; }
        /// <summary>
        /// Controller number and location are nullable so that leaving them empty in the designer
        /// is distinct from entering zero.
        /// </summary>
        public InArgument<double?> ControllerNumber { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string ControllerNumber_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> ControllerNumber_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string ControllerNumber_ItemProp { get; set; }
        public InArgument<double?> ControllerLocation { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string ControllerLocation_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> ControllerLocation_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string ControllerLocation_ItemProp { get; set; }
        public InArgument<string> FILEPATH { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string FILEPATH_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> FILEPATH_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string FILEPATH_ItemProp { get; set; }
        public InArgument<string> ResourcePoolName { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string ResourcePoolName_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> ResourcePoolName_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string ResourcePoolName_ItemProp { get; set; }

        public AddVHDToVM() : base()
        {
            DisplayName = Activity_ResourceText.AddVHDToVM_DisplayName;
        }

        /// <summary>
        /// Only the machine name is required; controller number and location are validated as
        /// numbers only when a value was entered.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata) { 
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.AddVHDToVM_IP_VMName_Label, this.VMName_DisplayArg);
            // Location is checked before number here; the order only affects the order of any
            // reported errors.
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.AddVHDToVM_IP_ControllerLocation_Label, this.ControllerLocation_DisplayArg, ControllerLocation);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.AddVHDToVM_IP_ControllerNumber_Label, this.ControllerNumber_DisplayArg, ControllerNumber);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArguments.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            lstArguments.Add(new ScriptArgument("ControllerType", typeof(string), ControllerType.Get(context), ControllerType.Direction.ToString(), true));
            // ControllerNumber is declared to the runner as double?, matching its argument type.
            lstArguments.Add(new ScriptArgument("ControllerNumber", ControllerNumber_ItemProp, typeof(double?), ControllerNumber.Get(context), ControllerNumber.Direction.ToString(), true));
            AddLinkedOjbect("ControllerNumber", ControllerNumber_Item.Get(context));
            // ControllerLocation is declared to the runner as string although the argument holds a
            // double?, so the runner receives a different type tag for the two controller values.
            lstArguments.Add(new ScriptArgument("ControllerLocation", ControllerLocation_ItemProp, typeof(string), ControllerLocation.Get(context), ControllerLocation.Direction.ToString(), true));
            AddLinkedOjbect("ControllerLocation", ControllerLocation_Item.Get(context));
            // The argument name "FILEPATH" must match the name the script expects, so it is kept
            // in upper case.
            lstArguments.Add(new ScriptArgument("FILEPATH", FILEPATH_ItemProp, typeof(string), FILEPATH.Get(context), FILEPATH.Direction.ToString(), true));
            AddLinkedOjbect("FILEPATH", FILEPATH_Item.Get(context));
            lstArguments.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstArguments);
        }
    }
}
