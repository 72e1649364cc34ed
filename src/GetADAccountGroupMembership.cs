/*
 * Workflow activity that sends a user distinguished name and a domain to a script through its
 * ScriptActivity base and binds a collection output for the group membership returned.
 * CacheMetadata requires both the domain and the user display arguments and also passes the Domain
 * argument to ValidateDomainNameArgument. Execute adds user, domain, AssemblyName, Result and
 * GroupList in that order and hands the list to ExecuteDebug. Apart from its resource strings, its
 * code is the same as GetADAccountAuthorizationGroup.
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
    public sealed class GetADAccountGroupMembership : ScriptActivity
    {
        public GetADAccountGroupMembership()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetADAccountGroupMembership_DisplayName;
        }

        public InArgument<string> UserDN { get; set; }
        public string UserDN_DisplayArg { get; set; }
        public InArgument<object> UserDN_Item { get; set; }
        public string UserDN_ItemProp { get; set; }
        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }
        public OutArgument<IEnumerable<object>> GroupList { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetADAccountGroupMembership_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);
            // The user is required here as well as the domain, and each check uses its own
            // resource label.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetADAccountGroupMembership_IP_User_Label, UserDN_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Clearing the inherited m_dicRunParameters keeps entries from an earlier execution of
            // this instance out of the current run.
            m_dicRunParameters.Clear();

            
            arguments.Add(new ScriptArgument("User", UserDN_ItemProp, typeof(string), UserDN.Get(context), UserDN.Direction.ToString(), true));
            // The linked item is keyed "User", as the value itself goes to the script.
            AddLinkedOjbect("User", UserDN_Item.Get(context));

            // Only the domain goes through ActiveDirectoryUtil.CleanDNSpaces before being sent.
            arguments.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            arguments.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));

            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // GroupList is a collection output typed IEnumerable<object>, added after Result.
            arguments.Add(new ScriptArgument("GroupList", typeof(IEnumerable<object>), context, GroupList, false));
            ExecuteDebug(arguments);
        }
    }
}
