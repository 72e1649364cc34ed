/*
 * Workflow activity that hands user, group and domain identifiers to a script run by its
 * ScriptActivity base, for the group-membership step named in its display name. The user and the
 * group can each be given three ways (common name, sAMAccountName or distinguished name), and each
 * way is sent to the script as its own named argument, with the domain alongside. CacheMetadata
 * checks only the domain when the workflow is validated. Execute builds the argument list,
 * registers any linked item for each input under the same key, and passes the list to ExecuteDebug
 * along with the integer Result output.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;

using GVCommon;
using System.Security.Principal;


namespace PolicyExecutor
{
    public sealed class AddADGroupMember : ScriptActivity
    {
        public AddADGroupMember()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.AddADGroupMember_DisplayName;
        }

        /// <summary>
        /// Each input comes as four properties. The string value and its _ItemProp go into one
        /// ScriptArgument, the _Item object is given to AddLinkedOjbect, and the _DisplayArg string
        /// is read by CacheMetadata where a value is required. The same pattern repeats for every
        /// input below.
        /// </summary>
        public InArgument<string> UserCN { get; set; }
        public string UserCN_DisplayArg { get; set; }
        public InArgument<object> UserCN_Item { get; set; }
        public string UserCN_ItemProp { get; set; }

        public InArgument<string> UserSamAccountName { get; set; }
        public string UserSamAccountName_DisplayArg { get; set; }
        public InArgument<object> UserSamAccountName_Item { get; set; }
        public string UserSamAccountName_ItemProp { get; set; }

        public InArgument<string> UserDN { get; set; }
        public string UserDN_DisplayArg { get; set; }
        public InArgument<object> UserDN_Item { get; set; }
        public string UserDN_ItemProp { get; set; }

        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }

        public InArgument<string> GroupCN { get; set; }
        public string GroupCN_DisplayArg { get; set; }
        public InArgument<object> GroupCN_Item { get; set; }
        public string GroupCN_ItemProp { get; set; }

        public InArgument<string> GroupDN { get; set; }
        public string GroupDN_DisplayArg { get; set; }
        public InArgument<object> GroupDN_Item { get; set; }
        public string GroupDN_ItemProp { get; set; }

        public InArgument<string> GroupSamAccountName { get; set; }
        public string GroupSamAccountName_DisplayArg { get; set; }
        public InArgument<object> GroupSamAccountName_Item { get; set; }
        public string GroupSamAccountName_ItemProp { get; set; } 

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only the domain is required here; none of the six user or group identifiers is
            // checked.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AddADGroupMember_IP_Domain_Label, Domain_DisplayArg);
            // Beyond its display text, the Domain argument itself goes through
            // ActiveDirectoryUtil.ValidateDomainNameArgument, with this activity's DisplayName
            // passed along.
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Clearing the inherited m_dicRunParameters first means nothing stored there by an
            // earlier execution of this activity instance remains for this run.
            m_dicRunParameters.Clear();

            // The script-side names differ from the property names: UserCN is sent as "User",
            // UserDN as "DistinguishedName" and GroupCN as "Group". These strings, not the
            // property names, are the keys that the arguments and linked items carry.
            arguments.Add(new ScriptArgument("User", UserCN_ItemProp, typeof(string), UserCN.Get(context), UserCN.Direction.ToString(), true));
            AddLinkedOjbect("User", UserCN_Item.Get(context));

            arguments.Add(new ScriptArgument("UserSamAccountName", UserSamAccountName_ItemProp, typeof(string), UserSamAccountName.Get(context), UserSamAccountName.Direction.ToString(), true));
            AddLinkedOjbect("UserSamAccountName", UserSamAccountName_Item.Get(context));

            arguments.Add(new ScriptArgument("DistinguishedName", UserDN_ItemProp, typeof(string), UserDN.Get(context), UserDN.Direction.ToString(), true));
            AddLinkedOjbect("DistinguishedName", UserDN_Item.Get(context));

            arguments.Add(new ScriptArgument("Group", GroupCN_ItemProp, typeof(string), GroupCN.Get(context), GroupCN.Direction.ToString(), true));
            AddLinkedOjbect("Group", GroupCN_Item.Get(context));

            arguments.Add(new ScriptArgument("GroupDistinguishedName", GroupDN_ItemProp, typeof(string), GroupDN.Get(context), GroupDN.Direction.ToString(), true));
            AddLinkedOjbect("GroupDistinguishedName", GroupDN_Item.Get(context));

            arguments.Add(new ScriptArgument("GroupSamAccountName", GroupSamAccountName_ItemProp, typeof(string), GroupSamAccountName.Get(context), GroupSamAccountName.Direction.ToString(), true));
            AddLinkedOjbect("GroupSamAccountName", GroupSamAccountName_Item.Get(context));

            // Only the domain goes through ActiveDirectoryUtil.CleanDNSpaces before being sent;
            // the user and group values are passed as read from the context.
            arguments.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // AssemblyName is an inherited input and, unlike the others, has no _ItemProp and no
            // linked item.
            arguments.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // The integer Result output is passed as the context plus the OutArgument itself
            // rather than as a value, and it is added after all the inputs.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // ExecuteDebug receives the complete list, so any argument added after this call would
            // not be part of the run.
            ExecuteDebug(arguments);
        }
    }
}
