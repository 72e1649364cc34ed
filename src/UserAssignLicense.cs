/*
 * Sends Office 365 admin credentials, a user's email address, an account SKU and a usage location
 * to a script run through ScriptActivity. The names point to assigning a licence. CacheMetadata
 * checks that the designer has filled the display string of every one of the five inputs. Execute
 * reads each bound value, decrypts the admin password, pairs each input with its linked _Item
 * object and passes the ordered list to a 64-bit run with XML output. The three declared outputs
 * and the inherited Result are wired to that run.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// All five inputs use the same pattern of value, _DisplayArg, _Item and _ItemProp members.
    /// None has a default value, so each must be supplied by the designer.
    /// </summary>
    public sealed class UserAssignLicense : ScriptActivity
    {
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        public InArgument<string> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }
        public InArgument<string> AccountSKU { get; set; }
        public string AccountSKU_DisplayArg { get; set; }
        public InArgument<object> AccountSKU_Item { get; set; }
        public string AccountSKU_ItemProp { get; set; }
        public InArgument<string> UsageLocation { get; set; }
        public string UsageLocation_DisplayArg { get; set; }
        public InArgument<object> UsageLocation_Item { get; set; }
        public string UsageLocation_ItemProp { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }
        /// <summary>
        /// Only the display name is set; unlike the mailbox permission activity, there is no
        /// default input value to fall back on.
        /// </summary>
        public UserAssignLicense()
        {
            this.DisplayName = Activity_ResourceText.UserAssignLicense_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // All five inputs are checked here, including AccountSKU and UsageLocation, so none of
            // them is optional in the designer.
            ValidateRequiredString(metadata, Activity_ResourceText.UserAssignLicense_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserAssignLicense_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserAssignLicense_IP_EmailAddress_Label, EmailAddress_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserAssignLicense_IP_AccountSKU_Label, AccountSKU_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserAssignLicense_IP_UsageLocation_Label, UsageLocation_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstParameter = new List<ScriptArgument>();
            // Emptied before any argument is added, so linked objects from a previous Execute on
            // this instance do not remain.
            m_dicRunParameters.Clear();

            lstParameter.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The password is decrypted at this point and added with the extra false flag that the
            // plain-text arguments do not pass.
            lstParameter.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            lstParameter.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), EmailAddress.Get(context), EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));
            // AccountSKU and UsageLocation follow the same value-then-linked-object pairing, using
            // their own names as the AddLinkedOjbect keys.
            lstParameter.Add(new ScriptArgument("AccountSKU", AccountSKU_ItemProp, typeof(string), AccountSKU.Get(context), AccountSKU.Direction.ToString(), true));
            AddLinkedOjbect("AccountSKU", AccountSKU_Item.Get(context));
            lstParameter.Add(new ScriptArgument("UsageLocation", UsageLocation_ItemProp, typeof(string), UsageLocation.Get(context), UsageLocation.Direction.ToString(), true));
            AddLinkedOjbect("UsageLocation", UsageLocation_Item.Get(context));

            // Outputs are given the context and the argument object itself, so the run has the
            // OutArgument rather than a value to work with.
            lstParameter.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstParameter.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstParameter.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, Results_x64, false));
            // Result comes from the base class and is typed Int32 for the script, like in the
            // other user activities.
            lstParameter.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            // The call starts the 64-bit run with every input first and every output last. No
            // runspace type is set, and output is asked for as XML.
            Execute64bit(lstParameter, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
