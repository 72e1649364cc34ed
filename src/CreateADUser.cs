/*
 * Workflow activity that gathers nine string inputs for a user account, checks at design time that
 * the domain and user name are given, and at run time turns every input into a ScriptArgument
 * handed to ExecuteDebug. Each input has the same four-property group: bound value, display
 * string, linked item and item property name. The run-time order of calls matters: the shared
 * run-parameter dictionary is cleared first, then each ScriptArgument is paired with an
 * AddLinkedOjbect call under the same name, and the AssemblyName and Result entries close the
 * list.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CreateADUser : ScriptActivity
    {
        /// <summary>
        /// Each group's name prefix must match the string used for both the ScriptArgument and the
        /// AddLinkedOjbect call in Execute; renaming one side alone breaks the pairing.
        /// </summary>
        public InArgument<string> UserName { get; set; }
        public string UserName_DisplayArg { get; set; }
        public InArgument<object> UserName_Item { get; set; }
        public string UserName_ItemProp { get; set; }

        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }

        public InArgument<string> samAccountName { get; set; }
        public string samAccountName_DisplayArg { get; set; }
        public InArgument<object> samAccountName_Item { get; set; }
        public string samAccountName_ItemProp { get; set; }

        public InArgument<string> OrgUnit { get; set; }
        public string OrgUnit_DisplayArg { get; set; }
        public InArgument<object> OrgUnit_Item { get; set; }
        public string OrgUnit_ItemProp { get; set; }

        public InArgument<string> ProfilePath { get; set; }
        public string ProfilePath_DisplayArg { get; set; }
        public InArgument<object> ProfilePath_Item { get; set; }
        public string ProfilePath_ItemProp { get; set; }




        public InArgument<string> HomeFolderPath { get; set; }
        public string HomeFolderPath_DisplayArg { get; set; }
        public InArgument<object> HomeFolderPath_Item { get; set; }
        public string HomeFolderPath_ItemProp { get; set; }

        public InArgument<string> JobTitle { get; set; }
        public string JobTitle_DisplayArg { get; set; }
        public InArgument<object> JobTitle_Item { get; set; }
        public string JobTitle_ItemProp { get; set; }

        public InArgument<string> Department { get; set; }
        public string Department_DisplayArg { get; set; }
        public InArgument<object> Department_Item { get; set; }
        public string Department_ItemProp { get; set; }

        public InArgument<string> Company { get; set; }
        public string Company_DisplayArg { get; set; }
        public InArgument<object> Company_Item { get; set; }
        public string Company_ItemProp { get; set; }

        
        public CreateADUser()
        {
            this.DisplayName = Activity_ResourceText.CreateADUser_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Only the domain and user name display strings are checked here; the other seven
            // inputs may be left empty at design time.
            ValidateRequiredString(metadata, Activity_ResourceText.CreateADUser_IP_Domain_Label, Domain_DisplayArg);

            // The domain expression is checked on top of its display string. This lets the
            // designer flag a bad domain before the workflow runs.
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);

            ValidateRequiredString(metadata, Activity_ResourceText.CreateADUser_IP_UserName_Label, UserName_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            // The dictionary is a field that persists across runs of this activity instance. It is
            // emptied before any linked object is added so nothing from an earlier run remains.
            m_dicRunParameters.Clear();
            lstScriptArgs.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof(string), UserName.Get(context), UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));

            // The domain passes through CleanDNSpaces before it is stored. UserName above and the
            // fields below keep the value exactly as bound.
            lstScriptArgs.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            // From here on the trailing flag is false. It is true only for UserName and Domain,
            // which are also the two inputs CacheMetadata requires.
            lstScriptArgs.Add(new ScriptArgument("samAccountName", samAccountName_ItemProp, typeof(string), samAccountName.Get(context), samAccountName.Direction.ToString(), false));
            AddLinkedOjbect("samAccountName", samAccountName_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("OrgUnit", OrgUnit_ItemProp, typeof(string), OrgUnit.Get(context), OrgUnit.Direction.ToString(), false));
            AddLinkedOjbect("OrgUnit", OrgUnit_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("ProfilePath", ProfilePath_ItemProp, typeof(string), ProfilePath.Get(context), ProfilePath.Direction.ToString(), false));
            AddLinkedOjbect("ProfilePath", ProfilePath_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("HomeFolderPath", HomeFolderPath_ItemProp, typeof(string), HomeFolderPath.Get(context), HomeFolderPath.Direction.ToString(), false));
            AddLinkedOjbect("HomeFolderPath", HomeFolderPath_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("JobTitle", JobTitle_ItemProp, typeof(string), JobTitle.Get(context), JobTitle.Direction.ToString(), false));
            AddLinkedOjbect("JobTitle", JobTitle_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("Department", Department_ItemProp, typeof(string), Department.Get(context), Department.Direction.ToString(), false));
            AddLinkedOjbect("Department", Department_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("Company", Company_ItemProp, typeof(string), Company.Get(context), Company.Direction.ToString(), false));
            AddLinkedOjbect("Company", Company_Item.Get(context));

            // AssemblyName comes from the base activity and has no linked item or item property.
            // It uses a different constructor whose last two flags are true and false.
            lstScriptArgs.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // Result is passed with the context and the argument itself rather than a read value,
            // so the integer is bound as an output.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // The whole list, in the order built above, is the only thing handed on for execution.
            ExecuteDebug(lstScriptArgs);
        }
    }
}
