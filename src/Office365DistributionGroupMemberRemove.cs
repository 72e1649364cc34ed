/*
 * Feeds admin credentials, an email address and a group name to the inherited 64-bit script runner
 * as named arguments, and connects four outputs back to the workflow. CacheMetadata checks all
 * four inputs through their display strings at design time. Execute first empties the shared
 * run-parameter collection. It then adds each input, followed at once by its linked item, appends
 * the output slots and finally starts the run.
 */
using GVCommon;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed workflow activity. The run-parameter field, AddLinkedOjbect, ValidateRequiredString,
    /// Execute64bit and Result are all inherited, not declared here.
    /// </summary>
    public sealed class Office365DistributionGroupMemberRemove : ScriptActivity
    {
		/// <summary>
		/// Each input is a set of four properties: the argument carrying the value, a display
		/// string used only by validation, an item argument registered as a linked object under the
		/// input's name, and an item-property string passed next to the value.
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		public string SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string SOffice365AdminUsername_ItemProp { get; set; }

		/// <summary>
		/// Unlike the string inputs, its value is cast to string and passed through
		/// EncryptUtil.Decrypt in Execute before it goes into the argument list.
		/// </summary>
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		public string SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string SOffice365AdminPassword_ItemProp { get; set; }

		public InArgument<string> EmailAddress { get; set; }
		public string EmailAddress_DisplayArg { get; set; }
		public InArgument<object> EmailAddress_Item { get; set; }
		public string EmailAddress_ItemProp { get; set; }

		public InArgument<string> GroupName { get; set; }
		public string GroupName_DisplayArg { get; set; }
		public InArgument<object> GroupName_Item { get; set; }
		public string GroupName_ItemProp { get; set; }

		public OutArgument<string> ResultString { get; set; }

		public OutArgument<string> OutPut_64 { get; set; }

		public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public Office365DistributionGroupMemberRemove()
        {
            DisplayName = Activity_ResourceText.Office365DistributionGroupMemberRemove_DisplayName;
        }

        /// <summary>
        /// Base metadata is gathered first. Each input is then checked through its _DisplayArg
        /// string rather than the InArgument, since argument values do not exist yet at metadata
        /// time.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupMemberRemove_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupMemberRemove_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupMemberRemove_IP_EmailAddress_Label, EmailAddress_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupMemberRemove_IP_GroupName_Label, GroupName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
			// Prepare the arguments
			List<ScriptArgument> listArguments = new List<ScriptArgument>();
			
			// The collection is an instance field that outlives a single run, so it is emptied
			// before any linked object is added; without this, entries from an earlier execution
			// of the same activity would remain.
			m_dicRunParameters.Clear();

			// The name string here is the same key used by AddLinkedOjbect on the next line, so
			// value and linked item stay paired under one name.
			listArguments.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
			AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
			listArguments.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
			AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
			listArguments.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), EmailAddress.Get(context), EmailAddress.Direction.ToString(), true));
			AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));
			listArguments.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), GroupName.Get(context), GroupName.Direction.ToString(), true));
			AddLinkedOjbect("GroupName", GroupName_Item.Get(context));
			// Outputs use an overload that takes the context and the OutArgument itself instead of
			// a value. This lets the run assign ResultString, OutPut_64, Results_x64 and the
			// inherited Result afterwards.
			listArguments.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString));
			listArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64));
			listArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
			listArguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
			// Called only after every argument is in the list. No runspace type is requested, and
			// output is asked for as XML.
			Execute64bit(listArguments, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
		}
	}
}
