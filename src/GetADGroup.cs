/*
 * Workflow activity that sends a group common name, a domain and an OrgUnit value to a script
 * through its ScriptActivity base and binds a collection output for the group data returned.
 * Domain and CommonName are required at validation, and OrgUnit is not checked. Execute adds the
 * three inputs with their linked items, then AssemblyName and the two outputs, and calls
 * ExecuteDebug.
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
    public sealed class GetADGroup : ScriptActivity
    {
        public GetADGroup()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetADGroup_DisplayName;
        }

        public InArgument<string> CommonName { get; set; }
        public string CommonName_DisplayArg { get; set; }
        public InArgument<object> CommonName_Item { get; set; }
        public string CommonName_ItemProp { get; set; }
        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }
        public InArgument<string> OrgUnit { get; set; }
        public string OrgUnit_DisplayArg { get; set; }
        public InArgument<object> OrgUnit_Item { get; set; }
        public string OrgUnit_ItemProp { get; set; }  
        public OutArgument<IEnumerable<object>> GroupData { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetADGroup_IP_Domain_Label, Domain_DisplayArg);
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);
            // CommonName is required here alongside Domain; OrgUnit has no matching check.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetADGroup_IP_CommonName_Label, CommonName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("CommonName", CommonName_ItemProp, typeof(string), CommonName.Get(context), CommonName.Direction.ToString(), true));
            AddLinkedOjbect("CommonName", CommonName_Item.Get(context));

            // The domain goes through ActiveDirectoryUtil.CleanDNSpaces; CommonName and OrgUnit
            // are sent as read.
            arguments.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // OrgUnit is the only input in this activity built with false as the last
            // ScriptArgument parameter, where CommonName and Domain pass true.
            arguments.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), false));
            // Its linked item is registered even though the value is not validated.
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));

            arguments.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));

            // GroupData is added before Result, the reverse of the order used in the two
            // account-group activities.
            arguments.Add(new ScriptArgument("GroupData", typeof(IEnumerable<object>), context, GroupData, false));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(arguments);
        }
    }
}
