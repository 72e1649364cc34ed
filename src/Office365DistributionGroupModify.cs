/*
 * Feeds admin credentials, a group name and a set of group settings to the inherited 64-bit script
 * runner as named arguments, and connects four outputs back to the workflow. Four settings are
 * plain required strings whose starting values come from the constructor. The other inputs follow
 * the value, display string, item and item-property pattern, and each registers a linked object.
 * CacheMetadata checks only the credentials and the group name. Execute empties the run-parameter
 * collection, builds the argument list in a fixed order and then starts the run.
 */
using GVCommon;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupModify : ScriptActivity
    {
		/// <summary>
		/// Each input of this shape has four properties: the value argument, a display string
		/// checked only by validation, an item argument registered as a linked object under the
		/// input's name, and an item-property string passed alongside the value.
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		public string SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string SOffice365AdminUsername_ItemProp { get; set; }

		/// <summary>
		/// Its value is cast to string and run through EncryptUtil.Decrypt in Execute; the other
		/// inputs are passed as read.
		/// </summary>
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		public string SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string SOffice365AdminPassword_ItemProp { get; set; }

		public InArgument<string> GroupName { get; set; }
		public string GroupName_DisplayArg { get; set; }
		public InArgument<object> GroupName_Item { get; set; }
		public string GroupName_ItemProp { get; set; }

		/// <summary>
		/// Marked [RequiredArgument] but given a literal in the constructor, so a newly placed
		/// activity passes workflow validation without the user binding it.
		/// </summary>
		[RequiredArgument]
		public InArgument<string> BypassNestedModerationEnabled { get; set; }
		
		public InArgument<string> ManagedBy { get; set; }
		public string ManagedBy_DisplayArg { get; set; }
		public InArgument<object> ManagedBy_Item { get; set; }
		public string ManagedBy_ItemProp { get; set; }

		/// <summary>
		/// Execute passes the literal "memberjoinrestriction" as the script argument name, matching
		/// this property's lower-case spelling; renaming the property does not change that string.
		/// </summary>
		[RequiredArgument]
		public InArgument<string> memberjoinrestriction { get; set; }
		
		[RequiredArgument]
		public InArgument<string> memberdepartrestriction { get; set; }

		/// <summary>
		/// The script receives this value under the name DisplayName, and its linked item is keyed
		/// the same way. This is separate from the activity's own DisplayName set in the
		/// constructor.
		/// </summary>
		public InArgument<string> MemberDisplayName { get; set; }
		public string MemberDisplayName_DisplayArg { get; set; }
		public InArgument<object> MemberDisplayName_Item { get; set; }
		public string MemberDisplayName_ItemProp { get; set; }

		public InArgument<string> EmailAddresses { get; set; }
		public string EmailAddresses_DisplayArg { get; set; }
		public InArgument<object> EmailAddresses_Item { get; set; }
		public string EmailAddresses_ItemProp { get; set; }

		[RequiredArgument]
		public InArgument<string> HideFromExchangeList { get; set; }
		
		public InArgument<string> PrimarySMTPAddress { get; set; }
		public string PrimarySMTPAddress_DisplayArg { get; set; }
		public InArgument<object> PrimarySMTPAddress_Item { get; set; }
		public string PrimarySMTPAddress_ItemProp { get; set; }

		public InArgument<string> Name { get; set; }
		public string Name_DisplayArg { get; set; }
		public InArgument<object> Name_Item { get; set; }
		public string Name_ItemProp { get; set; }

		public InArgument<string> Alias { get; set; }
		public string Alias_DisplayArg { get; set; }
		public InArgument<object> Alias_Item { get; set; }
		public string Alias_ItemProp { get; set; }

		public OutArgument<string> ResultString { get; set; }

		public OutArgument<string> OutPut_64 { get; set; }

		public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

		/// <summary>
		/// Each string literal converts implicitly to an InArgument&lt;string&gt;. This gives the
		/// four required settings their starting values: Disabled, Enabled_hide, Open_unrestricted
		/// and Open_unrestricted_depart.
		/// </summary>
		public Office365DistributionGroupModify()
        {
            DisplayName = Activity_ResourceText.Office365DistributionGroupModify_DisplayName;
			BypassNestedModerationEnabled = "Disabled";
			HideFromExchangeList = "Enabled_hide";
			memberjoinrestriction = "Open_unrestricted";
			memberdepartrestriction = "Open_unrestricted_depart";
		}

		/// <summary>
		/// Only username, password and group name go through ValidateRequiredString. ManagedBy,
		/// MemberDisplayName, EmailAddresses, PrimarySMTPAddress, Name and Alias get no check here,
		/// and the four settings rely on [RequiredArgument] instead.
		/// </summary>
		protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupModify_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupModify_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
			ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupModify_IP_GroupName_Label, GroupName_DisplayArg);
		}

		protected override void Execute(NativeActivityContext context)
        {
			// Prepare the arguments
			List<ScriptArgument> listArguments = new List<ScriptArgument>();
			
			// Emptied at the start of every run because the field persists across executions of
			// the same instance; old linked objects would otherwise sit beside the new ones.
			m_dicRunParameters.Clear();

			listArguments.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
			AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
			listArguments.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
			AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
			listArguments.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), GroupName.Get(context), GroupName.Direction.ToString(), true));
			AddLinkedOjbect("GroupName", GroupName_Item.Get(context));
			// The four settings use the overload without an item property and register no linked
			// object, since they have no _Item or _ItemProp properties.
			listArguments.Add(new ScriptArgument("BypassNestedModerationEnabled", typeof(string), BypassNestedModerationEnabled.Get(context), BypassNestedModerationEnabled.Direction.ToString(), true));
			listArguments.Add(new ScriptArgument("ManagedBy", ManagedBy_ItemProp, typeof(string), ManagedBy.Get(context), ManagedBy.Direction.ToString(), true));
			AddLinkedOjbect("ManagedBy", ManagedBy_Item.Get(context));
			listArguments.Add(new ScriptArgument("memberjoinrestriction", typeof(string), memberjoinrestriction.Get(context), memberjoinrestriction.Direction.ToString(), true));
			listArguments.Add(new ScriptArgument("memberdepartrestriction", typeof(string), memberdepartrestriction.Get(context), memberdepartrestriction.Direction.ToString(), true));
			// Value and linked item both come from the MemberDisplayName properties, but both are
			// keyed as DisplayName; the key on this line and the next must stay identical.
			listArguments.Add(new ScriptArgument("DisplayName", MemberDisplayName_ItemProp, typeof(string), MemberDisplayName.Get(context), MemberDisplayName.Direction.ToString(), true));
			AddLinkedOjbect("DisplayName", MemberDisplayName_Item.Get(context));
			listArguments.Add(new ScriptArgument("EmailAddresses", EmailAddresses_ItemProp, typeof(string), EmailAddresses.Get(context), EmailAddresses.Direction.ToString(), true));
			AddLinkedOjbect("EmailAddresses", EmailAddresses_Item.Get(context));
			listArguments.Add(new ScriptArgument("HideFromExchangeList", typeof(string), HideFromExchangeList.Get(context), HideFromExchangeList.Direction.ToString(), true));
			listArguments.Add(new ScriptArgument("PrimarySMTPAddress", PrimarySMTPAddress_ItemProp, typeof(string), PrimarySMTPAddress.Get(context), PrimarySMTPAddress.Direction.ToString(), true));
			AddLinkedOjbect("PrimarySMTPAddress", PrimarySMTPAddress_Item.Get(context));
			listArguments.Add(new ScriptArgument("Name", Name_ItemProp, typeof(string), Name.Get(context), Name.Direction.ToString(), true));
			AddLinkedOjbect("Name", Name_Item.Get(context));
			listArguments.Add(new ScriptArgument("Alias", Alias_ItemProp, typeof(string), Alias.Get(context), Alias.Direction.ToString(), true));
			AddLinkedOjbect("Alias", Alias_Item.Get(context));
			// Output slots take the context and the OutArgument rather than a value, so
			// ResultString, OutPut_64, Results_x64 and the inherited Result can be set by the run.
			listArguments.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString));
			listArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64));
			listArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
			listArguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
			// Runs only after all inputs and outputs are listed, with no runspace type and with
			// XML output requested.
			Execute64bit(listArguments, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
		}
	}
}
