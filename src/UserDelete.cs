/*
 * Sends Office 365 admin credentials and one user's email address to a script run through
 * ScriptActivity. The names point to deleting that user. CacheMetadata checks that the display
 * string of each of the three inputs is filled. Execute reads the values, decrypts the admin
 * password, records each linked _Item object and starts a 64-bit run with XML output. The three
 * declared outputs and the inherited Result are wired to that run.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// This activity has the fewest inputs: three, each using the value, _DisplayArg, _Item and
    /// _ItemProp pattern, and none with a default.
    /// </summary>
    public sealed class UserDelete : ScriptActivity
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

        /// <summary>
        /// Declared here in a different order from the other activities, but Execute still adds
        /// OutPut_64 before ResultString. The list order, not the declaration order, is what the
        /// run receives.
        /// </summary>
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }
        public UserDelete()
        {
            this.DisplayName = Activity_ResourceText.UserDelete_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // All three inputs are checked, so the email address of the user to act on cannot be
            // left unset in the designer.
            ValidateRequiredString(metadata, Activity_ResourceText.UserDelete_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserDelete_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserDelete_IP_EmailAddress_Label, EmailAddress_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstParameter = new List<ScriptArgument>();
            // Cleared first so that no linked objects from a previous Execute on this instance
            // remain for this run.
            m_dicRunParameters.Clear();

            lstParameter.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The admin password is decrypted just before it is added and passes the extra false
            // flag used only for password arguments.
            lstParameter.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            lstParameter.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), EmailAddress.Get(context), EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));

            lstParameter.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstParameter.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstParameter.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, Results_x64, false));
            // Result is inherited and is typed Int32 for the script.
            lstParameter.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            // Inputs come first and outputs last in the list. No runspace type is requested, and
            // output is asked for as XML.
            Execute64bit(lstParameter, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
