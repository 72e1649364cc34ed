/*
 * Checks through a script whether a user with the given address exists. Execute reads the admin
 * credentials and an address, each with its linked item object. It binds Conditional, OutPut_64,
 * ResultString, Results_x64 and the inherited Result as outputs, then runs the list through
 * Execute64bit with no runspace type and XML output. CacheMetadata requires only the username and
 * password, not the address.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class UserExists : ScriptActivity
    {
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }
        /// <summary>
        /// Not checked in CacheMetadata, so the activity can be configured without it; only the
        /// credentials are validated.
        /// </summary>
        public InArgument<string> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<Object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }
        public InArgument<string> DomainName { get; set; }
        public string DomainName_DisplayArg { get; set; }
        public InArgument<Object> DomainName_Item { get; set; }
        public string DomainName_ItemProp { get; set; }
        
        /// <summary>
        /// Returned as text rather than a boolean, so callers compare its string value.
        /// </summary>
        public OutArgument<string> Conditional { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
    
        public UserExists()
        {
            DisplayName = Activity_ResourceText.UserExists_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserExists_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            // Only the credentials' _DisplayArg strings are validated, each labelled from this
            // activity's own resource entries.
            ValidateRequiredString(metadata, Activity_ResourceText.UserExists_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();
            // Clearing the inherited run state first keeps parameters from an earlier execution of
            // this instance out of this one.
            m_dicRunParameters.Clear();

            argList.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // Decrypts the stored password, after casting it to string, so the script gets the
            // plain value; the entry also adds a trailing false flag.
            argList.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            // The address is added under the name EmailAddress, and the same string keys its
            // linked item on the next line.
            argList.Add(new ScriptArgument("EmailAddress", this.EmailAddress_ItemProp, typeof(string), this.EmailAddress.Get(context), this.EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", this.EmailAddress_Item.Get(context));
            argList.Add(new ScriptArgument("Conditional", typeof(string), context, this.Conditional, false));
            argList.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            argList.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            argList.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));
            // Result is inherited from ScriptActivity and is bound as an int output like the
            // others.
            argList.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Runs once every input and output binding is in argList.
            Execute64bit(argList, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
