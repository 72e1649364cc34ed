/*
 * Workflow activity that takes a computer name, a computer distinguished name and a domain and
 * hands them to ExecuteDebug as ScriptArguments, together with AssemblyName and Result. At design
 * time only the domain is checked, both as a display string and through
 * ValidateDomainNameArgument. Execute clears the shared run-parameter dictionary first and then
 * pairs each ScriptArgument with an AddLinkedOjbect call under the same name.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class DeleteADComputer : ScriptActivity
    {
        public InArgument<string> ComputerName { get; set; }
        public string ComputerName_DisplayArg { get; set; }
        public InArgument<object> ComputerName_Item { get; set; }
        public string ComputerName_ItemProp { get; set; }


        /// <summary>
        /// This group has the same four-property layout as ComputerName, and it is also passed with
        /// a trailing true flag. CacheMetadata does not require it.
        /// </summary>
        public InArgument<string> ComputerDistinguishedName { get; set; }
        public string ComputerDistinguishedName_DisplayArg { get; set; }
        public InArgument<object> ComputerDistinguishedName_Item { get; set; }
        public string ComputerDistinguishedName_ItemProp { get; set; }


        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }

               
        public DeleteADComputer()
        {
            this.DisplayName = Activity_ResourceText.DeleteADComputer_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Neither ComputerName nor ComputerDistinguishedName is checked at design time, so a
            // workflow can be saved with both left empty.
            ValidateRequiredString(metadata, Activity_ResourceText.DeleteADComputer_IP_Domain_Label, Domain_DisplayArg);

            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            // Cleared each run because the field lives on the activity instance and would
            // otherwise carry linked entries from a previous execution.
            m_dicRunParameters.Clear();
            lstScriptArgs.Add(new ScriptArgument("ComputerName", ComputerName_ItemProp, typeof(string), ComputerName.Get(context), ComputerName.Direction.ToString(), true));
            AddLinkedOjbect("ComputerName", ComputerName_Item.Get(context));

            // The distinguished name is passed exactly as bound. Only the domain below goes
            // through CleanDNSpaces.
            lstScriptArgs.Add(new ScriptArgument("ComputerDistinguishedName", ComputerDistinguishedName_ItemProp, typeof(string), ComputerDistinguishedName.Get(context), ComputerDistinguishedName.Direction.ToString(), true));
            AddLinkedOjbect("ComputerDistinguishedName", ComputerDistinguishedName_Item.Get(context));

            // CleanDNSpaces is applied to the value read from the context before it becomes a
            // ScriptArgument. Domain_Item is still linked without any change.
            lstScriptArgs.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // Result is bound as an integer output through the context rather than read as an
            // input value.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }
}
