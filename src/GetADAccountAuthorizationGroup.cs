/*
 * Workflow activity that sends a user distinguished name and a domain to a script through its
 * ScriptActivity base and binds a collection output for the groups returned. CacheMetadata
 * requires both the domain and the user display arguments and also passes the Domain argument to
 * ValidateDomainNameArgument. Execute adds the arguments in a fixed order (user, domain,
 * AssemblyName, Result, GroupList) and hands them to ExecuteDebug. Its structure matches
 * GetADAccountGroupMembership; only the resource strings differ.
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
    public sealed class GetADAccountAuthorizationGroup : ScriptActivity
    {
        public GetADAccountAuthorizationGroup()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetADAccountAuthorizationGroup_DisplayName;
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
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetADAccountAuthorizationGroup_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);
            // UserDN is required here, unlike AddADGroupMember, which checks no user identifier at
            // all.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetADAccountAuthorizationGroup_IP_User_Label, UserDN_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Clearing the inherited m_dicRunParameters keeps entries from an earlier execution of
            // this instance out of the current run.
            m_dicRunParameters.Clear();

            
            arguments.Add(new ScriptArgument("User", UserDN_ItemProp, typeof(string), UserDN.Get(context), UserDN.Direction.ToString(), true));
            // The value goes to the script as "User", and its linked item is keyed the same.
            AddLinkedOjbect("User", UserDN_Item.Get(context));

            // The domain string goes through ActiveDirectoryUtil.CleanDNSpaces, while the user DN
            // is sent as read.
            arguments.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // AssemblyName is inherited and has no _ItemProp or linked item.
            arguments.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));

            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // GroupList is bound after Result. Both outputs are given the context and the
            // OutArgument rather than a value.
            arguments.Add(new ScriptArgument("GroupList", typeof(IEnumerable<object>), context, GroupList, false));
            ExecuteDebug(arguments);
        }
    }
}
