/*
 * Defines a workflow activity that unlocks an Active Directory user account by passing a user name
 * and domain to a script through the ScriptActivity base. CacheMetadata requires both values and
 * also runs a domain-name check on the Domain argument. Execute normalizes the domain with
 * CleanDNSpaces, adds the inherited AssemblyName argument, binds Result and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class UnlockADUserAccount : ScriptActivity
    {
        public UnlockADUserAccount()
        {
            this.DisplayName = Activity_ResourceText.UnlockADUserAccount_DisplayName;
        }
        public InArgument<string> UserName { get; set; }
        public string UserName_DisplayArg{ get; set; }
        public InArgument<object> UserName_Item{ get; set; }
        public string UserName_ItemProp { get; set; }

        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg{ get; set; }
        public InArgument<object> Domain_Item{ get; set; }
        public string Domain_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Both display values are required, and then Domain goes through
            // ActiveDirectoryUtil.ValidateDomainNameArgument, which is given the activity's
            // display name.
            ValidateRequiredString(metadata, Activity_ResourceText.UnlockADUserAccount_IP_UserName_Label, UserName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UnlockADUserAccount_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain,this.DisplayName);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
            // The inherited run-parameter dictionary is cleared before this run's linked items are
            // recorded.
            m_dicRunParameters.Clear();
                        
            scriptArguments.Add( new ScriptArgument("UserName", UserName_ItemProp, typeof(String), UserName.Get(context), UserName.Direction.ToString(),true));
            AddLinkedOjbect("UserName" ,UserName_Item.Get(context));
            // The domain value goes through ActiveDirectoryUtil.CleanDNSpaces before it is passed
            // on, so the script gets the cleaned form rather than the raw input.
            scriptArguments.Add( new ScriptArgument("Domain", Domain_ItemProp, typeof(String), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(),true));
            AddLinkedOjbect("Domain" ,Domain_Item.Get(context));
            // AssemblyName comes from the base class and has no ItemProp and no linked item, so
            // AddLinkedOjbect is not called for it.
            scriptArguments.Add(new ScriptArgument("AssemblyName", typeof(String), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            scriptArguments.Add(new ScriptArgument("Result",typeof(Int32),context,this.Result,false));
            ExecuteDebug(  scriptArguments);
        }

    }
}
