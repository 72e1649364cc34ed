/*
 * Defines a workflow activity that passes a VM name and a snapshot name to a script through
 * ScriptActivity. Both names are required at validation. Execute clears the run-parameter
 * dictionary, adds each value with its item object, appends an int Result argument and calls
 * ExecuteDebug.
 */
using System.Collections.Generic;

using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class RemoveSnapshot : ScriptActivity
    {
		public InArgument<string> VMName { get; set; }
		public string VMName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> VMName_Item { get; set; }
		public string VMName_ItemProp { get; set; }

		public InArgument<string> SnapshotName { get; set; }
		public string SnapshotName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> SnapshotName_Item { get; set; }
		public string SnapshotName_ItemProp { get; set; }

        public RemoveSnapshot()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RemoveSnapshot_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

			// Check required fields
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveSnapshot_IP_VMName_Label, VMName_DisplayArg);
			// The snapshot name is checked with its own label, separately from the VM name.
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveSnapshot_IP_SnapshotName_Label, SnapshotName_DisplayArg);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> _arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

			_arguments.Add( new ScriptArgument( "VMName", VMName_ItemProp, typeof(string), VMName.Get( context ), VMName.Direction.ToString( ), true) );
			AddLinkedOjbect("VMName", VMName_Item.Get(context));
			// As with VMName, the item object is registered under the same string used as the
			// argument name.
			_arguments.Add( new ScriptArgument( "SnapshotName", SnapshotName_ItemProp, typeof(string), SnapshotName.Get( context ), SnapshotName.Direction.ToString( ), true) );
			AddLinkedOjbect("SnapshotName", SnapshotName_Item.Get(context));

			_arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(_arguments);
        }
	}
}
