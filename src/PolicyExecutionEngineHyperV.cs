using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Attaches a host disk to a VM as a pass-through disk by running a script with the arguments
    /// below.
    /// </summary>
    public sealed class AddPassThroughHardDiskToVMAsVHD : ScriptActivity
    {
        public AddPassThroughHardDiskToVMAsVHD()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.AddPassThroughHardDiskToVMAsVHD_DisplayName;	// From Default Attribute Properties
        }

        // Input arguments are below

        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }

        /// <summary>
        /// ControllerType is the only argument the designer insists on; the rest are checked in
        /// CacheMetadata.
        /// </summary>
        [RequiredArgument]

        public InArgument<string> ControllerType { get; set; }

        public InArgument<double?> ControllerNumber { get; set; }

        public string ControllerNumber_DisplayArg { get; set; }

        public InArgument<object> ControllerNumber_Item { get; set; }

        public string ControllerNumber_ItemProp { get; set; }

        public InArgument<double?> ControllerLocation { get; set; }

        public string ControllerLocation_DisplayArg { get; set; }

        public InArgument<object> ControllerLocation_Item { get; set; }

        public string ControllerLocation_ItemProp { get; set; }

        public InArgument<string> Disknumber { get; set; }

        public string Disknumber_DisplayArg { get; set; }

        public InArgument<object> Disknumber_Item { get; set; }

        public string Disknumber_ItemProp { get; set; }

        public InArgument<string> ResourcePoolName { get; set; }

        public string ResourcePoolName_DisplayArg { get; set; }

        public InArgument<object> ResourcePoolName_Item { get; set; }

        public string ResourcePoolName_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // VM name and disk number must be given; controller number and location may be blank
            // but must be numeric when set.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddPassThroughHardDiskToVMAsVHD_IP_VMName_Label, this.VMName_DisplayArg);
		    ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddPassThroughHardDiskToVMAsVHD_IP_Disknumber_Label, this.Disknumber_DisplayArg);
		    ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.AddPassThroughHardDiskToVMAsVHD_IP_ControllerLocation_Label, this.ControllerLocation_DisplayArg, this.ControllerLocation);
		    ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.AddPassThroughHardDiskToVMAsVHD_IP_ControllerNumber_Label, this.ControllerNumber_DisplayArg, this.ControllerNumber);

		} // CacheMetadata 

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            // Run parameters are cleared so a repeated run of this activity does not reuse values
            // from the last one.
            m_dicRunParameters.Clear();

			// Store arguments to be used in scripting. Note: pass context, not context.DataContext
			scriptArguments.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context),VMName.Direction.ToString(), true));
			// see if we need to replace the output values with linked item values
			AddLinkedOjbect("VMName", VMName_Item.Get(context));
			// ControllerType has no linked item, so it always comes straight from its own
			// argument.
			scriptArguments.Add(new ScriptArgument("ControllerType", typeof(string), ControllerType.Get(context),ControllerType.Direction.ToString(), true));
			scriptArguments.Add(new ScriptArgument("ControllerNumber", ControllerNumber_ItemProp, typeof(double?), ControllerNumber.Get(context),ControllerNumber.Direction.ToString(), true));
			// see if we need to replace the output values with linked item values
			AddLinkedOjbect("ControllerNumber", ControllerNumber_Item.Get(context));
			scriptArguments.Add(new ScriptArgument("ControllerLocation", ControllerLocation_ItemProp, typeof(double?), ControllerLocation.Get(context),ControllerLocation.Direction.ToString(), true));
			// see if we need to replace the output values with linked item values
			AddLinkedOjbect("ControllerLocation", ControllerLocation_Item.Get(context));
			scriptArguments.Add(new ScriptArgument("Disknumber", Disknumber_ItemProp, typeof(string), Disknumber.Get(context),Disknumber.Direction.ToString(), true));
			// see if we need to replace the output values with linked item values
			AddLinkedOjbect("Disknumber", Disknumber_Item.Get(context));
			scriptArguments.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context),ResourcePoolName.Direction.ToString(), true));
			// see if we need to replace the output values with linked item values
			AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
			// Result is the one output argument; it is bound to the context so the script can
			// write its status code back.
			scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(scriptArguments);
        }
    }
    /// <summary>
    /// Creates a Hyper-V resource pool through a script; only the pool name is checked at design
    /// time.
    /// </summary>
    public sealed class AddResourcePool : ScriptActivity
    {
        public AddResourcePool()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.AddResourcePool_DisplayName;	// From Default Attribute Properties
        }

        // Input arguments are below

        public InArgument<string> ResourcePoolName { get; set; }

        public string ResourcePoolName_DisplayArg { get; set; }

        public InArgument<object> ResourcePoolName_Item { get; set; }

        public string ResourcePoolName_ItemProp { get; set; }

        [RequiredArgument]

        public InArgument<string> ResourcePoolType { get; set; }

        public InArgument<string> ParentName { get; set; }

        public string ParentName_DisplayArg { get; set; }

        public InArgument<object> ParentName_Item { get; set; }

        public string ParentName_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddResourcePool_IP_ResourcePoolName_Label, this.ResourcePoolName_DisplayArg);

		} // CacheMetadata 

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

			// Store arguments to be used in scripting. Note: pass context, not context.DataContext
			scriptArguments.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(string), ResourcePoolName.Get(context),ResourcePoolName.Direction.ToString(), true));
			// see if we need to replace the output values with linked item values
			AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
			// The pool type is required by the designer and is never replaced by a linked item
			// value.
			scriptArguments.Add(new ScriptArgument("ResourcePoolType", typeof(string), ResourcePoolType.Get(context),ResourcePoolType.Direction.ToString(), true));
			scriptArguments.Add(new ScriptArgument("ParentName", ParentName_ItemProp, typeof(string), ParentName.Get(context),ParentName.Direction.ToString(), true));
			// see if we need to replace the output values with linked item values
			AddLinkedOjbect("ParentName", ParentName_Item.Get(context));
			scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(scriptArguments);
        }
    }
    /// <summary>
    /// Adds a SCSI controller to the named VM through a script; the VM name is the only input.
    /// </summary>
    public sealed class AddSCSIController : ScriptActivity
    {
        public AddSCSIController()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.AddSCSIController_DisplayName;	// From Default Attribute Properties
        }

        // Input arguments are below

        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddSCSIController_IP_VMName_Label, this.VMName_DisplayArg);

		} // CacheMetadata 

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

			// Store arguments to be used in scripting. Note: pass context, not context.DataContext
			scriptArguments.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context),VMName.Direction.ToString(), true));
			// see if we need to replace the output values with linked item values
			AddLinkedOjbect("VMName", VMName_Item.Get(context));
			scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(scriptArguments);
        }
    }
}
