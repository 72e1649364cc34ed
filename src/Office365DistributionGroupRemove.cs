/*
 * Feeds admin credentials and a group name to the inherited 64-bit script runner as named
 * arguments, and connects four outputs back to the workflow. CacheMetadata checks all three inputs
 * through their display strings. Execute empties the run-parameter collection, adds each input
 * followed by its linked item, appends the output slots and then starts the run.
 */
using GVCommon;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupRemove : ScriptActivity
    {
		/// <summary>
		/// Each input has four properties: the value argument, a display string used by validation,
		/// an item argument registered as a linked object under the input's name, and an
		/// item-property string passed with the value.
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		public string SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string SOffice365AdminUsername_ItemProp { get; set; }

		/// <summary>
		/// Execute casts this value to string and decrypts it with EncryptUtil.Decrypt before
		/// adding it; the other inputs are passed as read.
		/// </summary>
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		public string SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string SOffice365AdminPassword_ItemProp { get; set; }

		public InArgument<string> GroupName { get; set; }
		public string GroupName_DisplayArg { get; set; }
		public InArgument<object> GroupName_Item { get; set; }
		public string GroupName_ItemProp { get; set; }

		public OutArgument<string> ResultString { get; set; }

		public OutArgument<string> OutPut_64 { get; set; }

		public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public Office365DistributionGroupRemove()
        {
            DisplayName = Activity_ResourceText.Office365DistributionGroupRemove_DisplayName;
        }

        /// <summary>
        /// Base metadata first, then each input is validated through its _DisplayArg string,
        /// because argument values are not available at metadata time.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupRemove_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupRemove_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupRemove_IP_GroupName_Label, GroupName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
			// Prepare the arguments
			List<ScriptArgument> listArguments = new List<ScriptArgument>();
			
			// The field keeps its contents between runs of the same instance, so it is cleared
			// before this run's linked objects are added.
			m_dicRunParameters.Clear();

			listArguments.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
			AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
			listArguments.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
			AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
			listArguments.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), GroupName.Get(context), GroupName.Direction.ToString(), true));
			AddLinkedOjbect("GroupName", GroupName_Item.Get(context));
			// These overloads bind the OutArguments to the context so the run can assign
			// ResultString, OutPut_64, Results_x64 and the inherited Result.
			listArguments.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString));
			listArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64));
			listArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
			listArguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
			// Starts the run only once the list is complete, with no runspace type and XML output
			// requested.
			Execute64bit(listArguments, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
		}
	}
}
