/*
 * Defines a workflow activity that sends a VM name, destination host, destination storage path and
 * a retain flag to a script through ScriptActivity. All three text fields are required at
 * validation. Execute clears the run-parameter dictionary, adds each value with its item property
 * and item object, appends an int Result argument and calls ExecuteDebug.
 */
using System.Collections.Generic;

using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;

using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class MoveVM : ScriptActivity
    {
		public InArgument<string> VMName { get; set; }
		public string VMName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> VMName_Item { get; set; }
		public string VMName_ItemProp { get; set; }

		public InArgument<string> DestinationHostName { get; set; }
		public string DestinationHostName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> DestinationHostName_Item { get; set; }
		public string DestinationHostName_ItemProp { get; set; }

		public InArgument<string> DestinationStoragePath { get; set; }
		public string DestinationStoragePath_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> DestinationStoragePath_Item { get; set; }
		public string DestinationStoragePath_ItemProp { get; set; }

		public InArgument<bool> RetainVhdOnSourceMachine { get; set; }

        public MoveVM()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.MoveVM_DisplayName;
			// Assigning false goes through the implicit bool-to-InArgument conversion, so the flag
			// has a literal value even if the designer never sets it. It has no display text and
			// is not validated.
			this.RetainVhdOnSourceMachine = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

			// Check required fields
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.MoveVM_IP_VMName_Label, VMName_DisplayArg);
			// Each required field is checked separately with its own label, using only its display
			// text.
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.MoveVM_IP_DestinationHostName_Label, DestinationHostName_DisplayArg);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.MoveVM_IP_DestinationStoragePath_Label, DestinationStoragePath_DisplayArg);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> _arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

			_arguments.Add( new ScriptArgument( "VMName", VMName_ItemProp, typeof(string), VMName.Get( context ), VMName.Direction.ToString( ), true) );
			AddLinkedOjbect("VMName", VMName_Item.Get(context));
			_arguments.Add( new ScriptArgument( "DestinationHostName", DestinationHostName_ItemProp, typeof(string), DestinationHostName.Get( context ), DestinationHostName.Direction.ToString( ), true) );
			AddLinkedOjbect("DestinationHostName", DestinationHostName_Item.Get(context));
			_arguments.Add( new ScriptArgument( "DestinationStoragePath", DestinationStoragePath_ItemProp, typeof(string), DestinationStoragePath.Get( context ), DestinationStoragePath.Direction.ToString( ), true) );
			AddLinkedOjbect("DestinationStoragePath", DestinationStoragePath_Item.Get(context));
			// The bool uses the overload without an item property, and no linked object is
			// registered for it.
			_arguments.Add( new ScriptArgument( "RetainVhdOnSourceMachine", typeof(bool), RetainVhdOnSourceMachine.Get( context ), RetainVhdOnSourceMachine.Direction.ToString( ), true) );

			_arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(_arguments);
        }
	}
}
