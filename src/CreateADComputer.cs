/*
 * Workflow activity that takes a computer name and a domain, checks at design time that both were
 * supplied, and at run time packs them into a list of ScriptArgument objects handed to
 * ExecuteDebug. Each input comes as four properties: the bound value, a display string that
 * CacheMetadata checks, a linked item passed to AddLinkedOjbect, and an item property name stored
 * on the ScriptArgument.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CreateADComputer : ScriptActivity
    {
        public InArgument<string> ComputerName { get; set; }
        public string ComputerName_DisplayArg { get; set; }
        public InArgument<object> ComputerName_Item { get; set; }
        public string ComputerName_ItemProp { get; set; }

        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }

       
        public CreateADComputer()
        {
            this.DisplayName = Activity_ResourceText.CreateADComputer_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // ValidateRequiredString checks the display string, not the bound expression, so the
            // domain expression gets a second, separate check from ValidateDomainNameArgument.
            ValidateRequiredString(metadata, Activity_ResourceText.CreateADComputer_IP_Domain_Label, Domain_DisplayArg);

            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);

            ValidateRequiredString(metadata, Activity_ResourceText.CreateADComputer_IP_ComputerName_Label, ComputerName_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            // m_dicRunParameters is a field on the activity, so it would keep entries from an
            // earlier run of this instance; it is emptied before this run's linked objects are
            // added.
            m_dicRunParameters.Clear();
            lstScriptArgs.Add(new ScriptArgument("ComputerName", ComputerName_ItemProp, typeof(string), ComputerName.Get(context), ComputerName.Direction.ToString(), true));
            AddLinkedOjbect("ComputerName", ComputerName_Item.Get(context));

            // Only the domain goes through CleanDNSpaces; the computer name is passed exactly as
            // bound.
            lstScriptArgs.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }
}
