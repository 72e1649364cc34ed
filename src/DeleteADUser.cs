/*
 * Workflow activity that identifies a user by common name, SAM account name, distinguished name,
 * domain and organizational unit, and passes these to ExecuteDebug as ScriptArguments together
 * with AssemblyName and Result. CacheMetadata requires only the domain: its display string must be
 * set and its expression must pass ValidateDomainNameArgument. Execute clears the shared
 * run-parameter dictionary, then adds each ScriptArgument and its matching AddLinkedOjbect entry
 * under the same name.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class DeleteADUser : ScriptActivity
    {
        /// <summary>
        /// Each identifier comes as a four-property group: bound value, display string, linked item
        /// and item property name. The prefix must match the name string used in Execute.
        /// </summary>
        public InArgument<string> CommonName { get; set; }
        public string CommonName_DisplayArg { get; set; }
        public InArgument<object> CommonName_Item { get; set; }
        public string CommonName_ItemProp { get; set; }


        public InArgument<string> UserSamAccountName { get; set; }
        public string UserSamAccountName_DisplayArg { get; set; }
        public InArgument<object> UserSamAccountName_Item { get; set; }
        public string UserSamAccountName_ItemProp { get; set; }


        public InArgument<string> DistinguishedName { get; set; }
        public string DistinguishedName_DisplayArg { get; set; }
        public InArgument<object> DistinguishedName_Item { get; set; }
        public string DistinguishedName_ItemProp { get; set; }


        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }


        public InArgument<string> OrgUnit { get; set; }
        public string OrgUnit_DisplayArg { get; set; }
        public InArgument<object> OrgUnit_Item { get; set; }
        public string OrgUnit_ItemProp { get; set; }


        public DeleteADUser()
        {
            this.DisplayName = Activity_ResourceText.DeleteADUser_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The four identifier groups are not required here, so any of them may be empty when
            // the workflow is designed.
            ValidateRequiredString(metadata, Activity_ResourceText.DeleteADUser_IP_Domain_Label, Domain_DisplayArg);

            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            // The dictionary field persists across runs of this activity instance. It is emptied
            // before linked objects are added so stale entries from a previous run are not passed
            // along.
            m_dicRunParameters.Clear();
            // The list is built in the order CommonName, Domain, OrgUnit, UserSamAccountName,
            // DistinguishedName. This is not the order in which the properties are declared.
            lstScriptArgs.Add(new ScriptArgument("CommonName", CommonName_ItemProp, typeof(string), CommonName.Get(context), CommonName.Direction.ToString(), true));
            AddLinkedOjbect("CommonName", CommonName_Item.Get(context));

            // Only the domain value goes through CleanDNSpaces. The distinguished name below is
            // passed unchanged.
            lstScriptArgs.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // OrgUnit is the only input here passed with a trailing false flag. The identifiers
            // and the domain pass true.
            lstScriptArgs.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), false));
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));
            

            lstScriptArgs.Add(new ScriptArgument("UserSamAccountName", UserSamAccountName_ItemProp, typeof(string), UserSamAccountName.Get(context), UserSamAccountName.Direction.ToString(), true));
            AddLinkedOjbect("UserSamAccountName", UserSamAccountName_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("DistinguishedName", DistinguishedName_ItemProp, typeof(string), DistinguishedName.Get(context), DistinguishedName.Direction.ToString(), true));
            AddLinkedOjbect("DistinguishedName", DistinguishedName_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // Result is added last and bound through the context as an integer output.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }

    }
}
