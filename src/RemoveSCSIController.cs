/*
 * Defines a workflow activity that passes a VM name, a delete-all flag and an optional controller
 * number to a script through ScriptActivity. Validation ties the controller number to the flag.
 * Execute sends all three values plus an int Result argument to ExecuteDebug.
 */
using System;
using System.Collections.Generic;

using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class RemoveSCSIController : ScriptActivity
    {
		public InArgument<string> VMName { get; set; }
		public string VMName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> VMName_Item { get; set; }
		public string VMName_ItemProp { get; set; }

		public InArgument<bool> DeleteAllControllers { get; set; }

		public InArgument<Nullable<double>> ControllerId { get; set; }
		public string ControllerId_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> ControllerId_Item { get; set; }
		public string ControllerId_ItemProp { get; set; }

        public RemoveSCSIController()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RemoveSCSIController_DisplayName;
			// The false default makes the flag's expression a literal, and the test in
			// CacheMetadata reads that literal as text.
			this.DeleteAllControllers = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

			// Check required fields
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveSCSIController_IP_VMName_Label, VMName_DisplayArg);
			// The controller number is required only when the flag is the literal false, whose
			// text is "False", and no number text was entered. Setting the flag to true, or
			// binding it to a variable, gives other text and skips this check. Non-empty text goes
			// to the number check below instead, so the two checks never both run.
			if (this.DeleteAllControllers != null && "False".Equals(this.DeleteAllControllers.Expression.ToString()) && string.IsNullOrEmpty(ControllerId_DisplayArg))
			{
			    ValidateRequiredNumber(metadata, GVCommon.Activity_ResourceText.RemoveSCSIController_IP_ControllerId_Label, ControllerId_DisplayArg);
			}

			// Check Not Required fields which can not be empty if have a value
			if (!string.IsNullOrEmpty(ControllerId_DisplayArg))
			    ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.RemoveSCSIController_IP_ControllerId_Label, ControllerId_DisplayArg, ControllerId);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> _arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

			_arguments.Add( new ScriptArgument( "VMName", VMName_ItemProp, typeof(string), VMName.Get( context ), VMName.Direction.ToString( ), true) );
			AddLinkedOjbect("VMName", VMName_Item.Get(context));

			_arguments.Add( new ScriptArgument( "DeleteAllControllers", typeof(bool), DeleteAllControllers.Get( context ), DeleteAllControllers.Direction.ToString( ), true) );
			_arguments.Add( new ScriptArgument( "ControllerId", ControllerId_ItemProp, typeof(Nullable<double>), ControllerId.Get( context ), ControllerId.Direction.ToString( ), true) );
			AddLinkedOjbect("ControllerId", ControllerId_Item.Get(context));

			_arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(_arguments);
        }
	}
}
