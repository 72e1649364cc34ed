/*
 * Defines a workflow activity that passes one required VM name to a script through ScriptActivity.
 * Execute sends that value with its item object and an int Result argument to ExecuteDebug.
 */
using System.Collections.Generic;

using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class SaveVM : ScriptActivity
    {
		public InArgument<string> VMName { get; set; }
		public string VMName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> VMName_Item { get; set; }
		public string VMName_ItemProp { get; set; }

        public SaveVM()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.SaveVM_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

			// Check required fields
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SaveVM_IP_VMName_Label, VMName_DisplayArg);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> _arguments = new List<ScriptArgument>();
            // Clearing comes before AddLinkedOjbect, so this run starts without earlier entries.
            m_dicRunParameters.Clear();

			_arguments.Add( new ScriptArgument( "VMName", VMName_ItemProp, typeof(string), VMName.Get( context ), VMName.Direction.ToString( ), true) );
			AddLinkedOjbect("VMName", VMName_Item.Get(context));

			_arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(_arguments);
        }
	}
}
