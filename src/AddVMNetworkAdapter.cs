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
    /// Workflow step that adds a network adapter with the given name to a virtual machine and
    /// connects it to a virtual switch.
    /// </summary>
    public sealed class AddVMNetworkAdapter : ScriptActivity
    {   	
        public InArgument<string> VMName { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VMName_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VMName_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VMName_ItemProp { get; set; }
        public InArgument<string> SwitchName { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string SwitchName_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> SwitchName_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string SwitchName_ItemProp { get; set; }
        public InArgument<string> NicName { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string NicName_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> NicName_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string NicName_ItemProp { get; set; }
        /// <summary>
        /// The legacy flag is a plain boolean with no designer display or linked item, so it is
        /// passed straight through.
        /// </summary>
        public InArgument<bool> IsLegacy { get; set; }

        public AddVMNetworkAdapter() : base()
        {
            DisplayName = Activity_ResourceText.AddVMNetworkAdapter_DisplayName;
            // Defaults to false so a step dropped in the designer adds a non-legacy adapter unless
            // the flag is set.
            IsLegacy = false;
        }

        /// <summary>
        /// Machine name, switch name and adapter name must all be given, either directly or as a
        /// linked item.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata) { 
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.AddVMNetworkAdapter_IP_VMName_Label, this.VMName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.AddVMNetworkAdapter_IP_SwitchName_Label, this.SwitchName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.AddVMNetworkAdapter_IP_NicName_Label, this.NicName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArguments.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            lstArguments.Add(new ScriptArgument("SwitchName", SwitchName_ItemProp, typeof(string), SwitchName.Get(context), SwitchName.Direction.ToString(), true));
            AddLinkedOjbect("SwitchName", SwitchName_Item.Get(context));
            lstArguments.Add(new ScriptArgument("NicName", NicName_ItemProp, typeof(string), NicName.Get(context), NicName.Direction.ToString(), true));
            AddLinkedOjbect("NicName", NicName_Item.Get(context));
            // Boolean inputs carry no item property or linked object, so the shorter
            // ScriptArgument overload is used.
            lstArguments.Add(new ScriptArgument("IsLegacy", typeof(bool), IsLegacy.Get(context), IsLegacy.Direction.ToString(), true));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstArguments);
        }
    }
}
