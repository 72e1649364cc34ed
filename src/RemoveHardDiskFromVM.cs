/*
 * Collects a VM name, a controller type, and a controller number and location, and passes them
 * with an Int32 Result output to the inherited ExecuteDebug. CacheMetadata checks the design-time
 * display text of the VM name and both controller numbers. Execute reads the runtime values,
 * registers a linked object for each input that has one, and builds the ScriptArgument list that
 * is handed over in one call.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class RemoveHardDiskFromVM : ScriptActivity
    {

        #region properties
		
		
		public InArgument<string> VMName { get; set; }
		public string VMName_DisplayArg { get; set; }
		
		
		/// <summary>
		/// Execute reads this value and passes it to AddLinkedOjbect under the key "VMName".
		/// VMName_ItemProp travels instead inside the VMName ScriptArgument, which uses the same
		/// key.
		/// </summary>
		public InArgument<object> VMName_Item { get; set; }
		public string VMName_ItemProp { get; set; }
		
		
		/// <summary>
		/// ControllerType is enforced by the workflow RequiredArgument check, so it needs a bound
		/// expression. Unlike the other inputs, it has no _DisplayArg, _Item or _ItemProp
		/// companions.
		/// </summary>
		[RequiredArgument]
		public InArgument<string> ControllerType { get; set; }
		
		
		/// <summary>
		/// Typed double, and Execute declares typeof(double) for the matching ScriptArgument, so
		/// the two must change together.
		/// </summary>
		public InArgument<double> ControllerNumber { get; set; }
		public string ControllerNumber_DisplayArg { get; set; }
		
		
		public InArgument<object> ControllerNumber_Item { get; set; }
		public string ControllerNumber_ItemProp { get; set; }
		
		
		public InArgument<double> ControllerLocation { get; set; }
		public string ControllerLocation_DisplayArg { get; set; }
		
		
		public InArgument<object> ControllerLocation_Item { get; set; }
		public string ControllerLocation_ItemProp { get; set; }
		
		#endregion


        #region constructor

        public RemoveHardDiskFromVM()
        {
            this.DisplayName = Activity_ResourceText.RemoveHardDiskFromVM_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
            // Runtime values cannot be read during CacheMetadata, so each check takes a resource
            // label and the _DisplayArg text. The two controller fields go through
            // ValidateRequiredNumber rather than the string check.
            ValidateRequiredString(metadata, Activity_ResourceText.RemoveHardDiskFromVM_IP_VMName_Label, VMName_DisplayArg);
            ValidateRequiredNumber(metadata, Activity_ResourceText.RemoveHardDiskFromVM_IP_ControllerNumber_Label, ControllerNumber_DisplayArg);
            ValidateRequiredNumber(metadata, Activity_ResourceText.RemoveHardDiskFromVM_IP_ControllerLocation_Label, ControllerLocation_DisplayArg);
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
			
            argumentList.Add(new ScriptArgument("VMName", this.VMName_ItemProp, typeof(string), this.VMName.Get(context), this.VMName.Direction.ToString(), true));
            this.AddLinkedOjbect("VMName", this.VMName_Item.Get(context));
            
			
            // ControllerType uses the constructor form without an item property, and no linked
            // object is registered for it.
            argumentList.Add(new ScriptArgument("ControllerType", typeof(string), this.ControllerType.Get(context), this.ControllerType.Direction.ToString(), true));
            
			
            argumentList.Add(new ScriptArgument("ControllerNumber", this.ControllerNumber_ItemProp, typeof(double), this.ControllerNumber.Get(context), this.ControllerNumber.Direction.ToString(), true));
            this.AddLinkedOjbect("ControllerNumber", this.ControllerNumber_Item.Get(context));
            
			
            argumentList.Add(new ScriptArgument("ControllerLocation", this.ControllerLocation_ItemProp, typeof(double), this.ControllerLocation.Get(context), this.ControllerLocation.Direction.ToString(), true));
            this.AddLinkedOjbect("ControllerLocation", this.ControllerLocation_Item.Get(context));
            
            // The output is passed as the OutArgument together with the context, not as a value
            // read through Get, and it is added after every input.
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            // The script receives only what is in argumentList plus the linked objects registered
            // above. A new input therefore needs its own property, an entry here, and a
            // CacheMetadata check if it is required.
            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
