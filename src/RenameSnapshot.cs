/*
 * Defines a workflow activity that passes a VM name, an existing snapshot name and a new snapshot
 * name to a script through ScriptActivity. All three are required at validation. Execute clears
 * the run-parameter dictionary, adds each value with its item property and item object, appends an
 * int Result argument and calls ExecuteDebug.
 */
using System.Collections.Generic;

using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class RenameSnapshot : ScriptActivity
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

		public InArgument<string> NewSnapshotName { get; set; }
		public string NewSnapshotName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> NewSnapshotName_Item { get; set; }
		public string NewSnapshotName_ItemProp { get; set; }

        public RenameSnapshot()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RenameSnapshot_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

			// Check required fields
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RenameSnapshot_IP_VMName_Label, VMName_DisplayArg);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RenameSnapshot_IP_SnapshotName_Label, SnapshotName_DisplayArg);
			// The new name is checked only for presence; nothing compares it with SnapshotName, so
			// equal names pass validation.
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RenameSnapshot_IP_NewSnapshotName_Label, NewSnapshotName_DisplayArg);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> _arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

			_arguments.Add( new ScriptArgument( "VMName", VMName_ItemProp, typeof(string), VMName.Get( context ), VMName.Direction.ToString( ), true) );
			AddLinkedOjbect("VMName", VMName_Item.Get(context));
			_arguments.Add( new ScriptArgument( "SnapshotName", SnapshotName_ItemProp, typeof(string), SnapshotName.Get( context ), SnapshotName.Direction.ToString( ), true) );
			AddLinkedOjbect("SnapshotName", SnapshotName_Item.Get(context));
			// Names are added in declaration order, each followed by the registration of its item
			// object under the same name.
			_arguments.Add( new ScriptArgument( "NewSnapshotName", NewSnapshotName_ItemProp, typeof(string), NewSnapshotName.Get( context ), NewSnapshotName.Direction.ToString( ), true) );
			AddLinkedOjbect("NewSnapshotName", NewSnapshotName_Item.Get(context));

			_arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(_arguments);
        }
	}
}
