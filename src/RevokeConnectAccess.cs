/*
 * Defines a workflow activity that passes a VM name and a user name to a script through
 * ScriptActivity. Both are required at validation. Execute clears the run-parameter dictionary,
 * adds each value with its item object, appends an int Result argument and calls ExecuteDebug.
 */
using System.Collections.Generic;

using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class RevokeConnectAccess : ScriptActivity
    {
		public InArgument<string> VMName { get; set; }
		public string VMName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> VMName_Item { get; set; }
		public string VMName_ItemProp { get; set; }

		public InArgument<string> UserName { get; set; }
		public string UserName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> UserName_Item { get; set; }
		public string UserName_ItemProp { get; set; }

        public RevokeConnectAccess()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RevokeConnectAccess_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

			// Check required fields
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RevokeConnectAccess_IP_VMName_Label, VMName_DisplayArg);
			// The user name is validated only from its display text; its runtime value is not
			// checked.
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RevokeConnectAccess_IP_UserName_Label, UserName_DisplayArg);
		}

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> _arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

			_arguments.Add( new ScriptArgument( "VMName", VMName_ItemProp, typeof(string), VMName.Get( context ), VMName.Direction.ToString( ), true) );
			AddLinkedOjbect("VMName", VMName_Item.Get(context));
			// The item object is registered under the same name string as the argument.
			_arguments.Add( new ScriptArgument( "UserName", UserName_ItemProp, typeof(string), UserName.Get( context ), UserName.Direction.ToString( ), true) );
			AddLinkedOjbect("UserName", UserName_Item.Get(context));

			_arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(_arguments);
        }
	}
}
