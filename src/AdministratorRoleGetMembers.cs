/*
 * Runs a script as a workflow activity with three required text inputs (an Office 365 admin
 * username, a password and a role name) and binds the script's outputs to RoleMembers,
 * RoleMembersCount and the shared result arguments. CacheMetadata adds a required-string check for
 * each input on top of the base class checks. Execute first empties the shared m_dicRunParameters.
 * It then builds one ScriptArgument per input and output, records each input's linked object, and
 * passes the whole list to Execute64bit with no runspace type and XML output.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Xml;

namespace PolicyExecutor
{
    public sealed class AdministratorRoleGetMembers : PolicyExecutor.ScriptActivity
    {
        
        public AdministratorRoleGetMembers()
       {
               this.DisplayName = GVCommon.Activity_ResourceText.AdministratorRoleGetMembers_DisplayName;
        }
       
       protected override void CacheMetadata(NativeActivityMetadata metadata)
       {
           base.CacheMetadata(metadata);

         // Each check receives the resource label and the DisplayArg string of its input, so all
         // three inputs are validated the same way when metadata is cached.
         ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AdministratorRoleGetMembers_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
                        ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AdministratorRoleGetMembers_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
                        ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AdministratorRoleGetMembers_IP_RoleName_Label, RoleName_DisplayArg);
                        }
        protected override void Execute(NativeActivityContext context)
       {
            List<ScriptArgument> alSA = new List<ScriptArgument>();
            // The base class run parameters are emptied before any argument is added, so this run
            // starts from an empty set.
            m_dicRunParameters.Clear();
        // Inputs use the linked-property constructor: the _ItemProp string becomes
        // LinkedPropertyName, and because the direction is In, no result formatter is attached.
        alSA.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(),true));
    // AddLinkedOjbect is called right after each input, under the same name, with the object bound
    // to that input's _Item property.
    AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
        // The password value is cast to string, passed through EncryptUtil.Decrypt, and described
        // to the script as Password with ShowValue false.
        alSA.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(),true, false));
    AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
        alSA.Add(new ScriptArgument("RoleName", RoleName_ItemProp, typeof(string), RoleName.Get(context), RoleName.Direction.ToString(),true));
    AddLinkedOjbect("RoleName", RoleName_Item.Get(context));
        // Outputs use the Arg constructor, which takes Direction from the OutArgument itself, so
        // each gets a ResultFormatterDynamic and SetResult can later write back through Arg and
        // the saved context.
        alSA.Add(new ScriptArgument("RoleMembers", typeof(IEnumerable<object>), context, RoleMembers, false));
        alSA.Add(new ScriptArgument("RoleMembersCount", typeof(Int32), context, RoleMembersCount, false));
        alSA.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
        alSA.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
        alSA.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));
        // Result is not declared in this sealed class, so it is inherited from ScriptActivity.
        alSA.Add(new ScriptArgument("Result",  typeof(Int32), context, this.Result, false));
        // Inputs and outputs travel together in one list, in the order of the Add calls above.
        Execute64bit(alSA, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);

       }

       public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        public InArgument<string> RoleName { get; set; }
        public string RoleName_DisplayArg { get; set; }
        public InArgument<object> RoleName_Item { get; set; }
        public string RoleName_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> RoleMembers { get; set; }

        public OutArgument<Int32> RoleMembersCount { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

    }

}
