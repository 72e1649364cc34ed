/*
 * Sends the data for a new user account to a script run through ScriptActivity. This includes
 * Office 365 admin credentials, the user's email and password, thirteen optional profile fields
 * such as name, address and phones, and three password-policy flags. CacheMetadata checks only the
 * display strings of the admin username, admin password, user email and user password. Execute
 * reads every value in declaration order and decrypts both passwords. It records the linked _Item
 * object of each text or password input and hands the list to a 64-bit run with XML output. The
 * three declared outputs and the inherited Result are wired to that run.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Seventeen inputs use the four-member pattern of value, _DisplayArg, _Item and _ItemProp. Two
    /// of them, SOffice365AdminPassword and Password, carry a Password. The three Boolean flags are
    /// single InArguments with no companions.
    /// </summary>
    public sealed class UserCreate : ScriptActivity
    {
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }
        public InArgument<string> UserEmailAddress { get; set; }
        public string UserEmailAddress_DisplayArg { get; set; }
        public InArgument<object> UserEmailAddress_Item { get; set; }
        public string UserEmailAddress_ItemProp { get; set; }
        /// <summary>
        /// The new user's own password. It is held as a Password like the admin password and goes
        /// through the same decryption in Execute.
        /// </summary>
        public InArgument<Password> Password { get; set; }
        public string Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }

        /// <summary>
        /// FirstName through Fax have no ValidateRequiredString call. The designer may leave them
        /// empty, and whatever Get returns for them is still added to the list.
        /// </summary>
        public InArgument<string> FirstName { get; set; }
        public string FirstName_DisplayArg { get; set; }
        public InArgument<object> FirstName_Item { get; set; }
        public string FirstName_ItemProp { get; set; }
        public InArgument<string> LastName { get; set; }
        public string LastName_DisplayArg { get; set; }
        public InArgument<object> LastName_Item { get; set; }
        public string LastName_ItemProp { get; set; }
        public InArgument<string> Title { get; set; }
        public string Title_DisplayArg { get; set; }
        public InArgument<object> Title_Item { get; set; }
        public string Title_ItemProp { get; set; }
        public InArgument<string> Department { get; set; }
        public string Department_DisplayArg { get; set; }
        public InArgument<object> Department_Item { get; set; }
        public string Department_ItemProp { get; set; }
        public InArgument<string> Office { get; set; }
        public string Office_DisplayArg { get; set; }
        public InArgument<object> Office_Item { get; set; }
        public string Office_ItemProp { get; set; }
        public InArgument<string> StreetAddress { get; set; }
        public string StreetAddress_DisplayArg { get; set; }
        public InArgument<object> StreetAddress_Item { get; set; }
        public string StreetAddress_ItemProp { get; set; }
        public InArgument<string> PostalCode { get; set; }
        public string PostalCode_DisplayArg { get; set; }
        public InArgument<object> PostalCode_Item { get; set; }
        public string PostalCode_ItemProp { get; set; }
        public InArgument<string> City { get; set; }
        public string City_DisplayArg { get; set; }
        public InArgument<object> City_Item { get; set; }
        public string City_ItemProp { get; set; }
        public InArgument<string> State { get; set; }
        public string State_DisplayArg { get; set; }
        public InArgument<object> State_Item { get; set; }
        public string State_ItemProp { get; set; }
        public InArgument<string> Country { get; set; }
        public string Country_DisplayArg { get; set; }
        public InArgument<object> Country_Item { get; set; }
        public string Country_ItemProp { get; set; }
        public InArgument<string> PhoneNumber { get; set; }
        public string PhoneNumber_DisplayArg { get; set; }
        public InArgument<object> PhoneNumber_Item { get; set; }
        public string PhoneNumber_ItemProp { get; set; }
        public InArgument<string> MobilePhone { get; set; }
        public string MobilePhone_DisplayArg { get; set; }
        public InArgument<object> MobilePhone_Item { get; set; }
        public string MobilePhone_ItemProp { get; set; }
        public InArgument<string> Fax { get; set; }
        public string Fax_DisplayArg { get; set; }
        public InArgument<object> Fax_Item { get; set; }
        public string Fax_ItemProp { get; set; }
        /// <summary>
        /// The three flags have no display, item or property members, so they take part neither in
        /// CacheMetadata checks nor in AddLinkedOjbect.
        /// </summary>
        public InArgument<Boolean> ForceChangePassword { get; set; }
        public InArgument<Boolean> PasswordNeverExpires { get; set; }
        public InArgument<Boolean> StrongPasswordRequired { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }
        /// <summary>
        /// The constructor sets only the display name and the three flags.
        /// </summary>
        public UserCreate()
        {
            this.DisplayName = Activity_ResourceText.UserCreate_DisplayName;
            // Through the implicit conversion to InArgument<Boolean>, an unbound activity asks for
            // a password change at next sign-in, no password-never-expires setting and a strong
            // password. That is true, false and true.
            ForceChangePassword = true;
            PasswordNeverExpires = false;
            StrongPasswordRequired = true;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Only these four inputs are checked. They are the admin username, admin password, the
            // user email address and the initial password. The profile fields and flags are left
            // to the run.
            ValidateRequiredString(metadata, Activity_ResourceText.UserCreate_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserCreate_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserCreate_IP_UserEmailAddress_Label, UserEmailAddress_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserCreate_IP_Password_Label, Password_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstParameter = new List<ScriptArgument>();
            // Cleared before any argument is gathered, so linked objects from an earlier Execute
            // on this instance do not carry into this one.
            m_dicRunParameters.Clear();

            lstParameter.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // Each password is decrypted just before being added and passes the extra false flag.
            // The admin password comes first and the user's password second, after
            // UserEmailAddress.
            lstParameter.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            lstParameter.Add(new ScriptArgument("UserEmailAddress", UserEmailAddress_ItemProp, typeof(string), UserEmailAddress.Get(context), UserEmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("UserEmailAddress", UserEmailAddress_Item.Get(context));
            lstParameter.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt(Password.Get(context)), Password.Direction.ToString(), true, false));
            // The linked object for Password is recorded under the same key as its ScriptArgument,
            // matching the pattern every text input uses.
            AddLinkedOjbect("Password", Password_Item.Get(context));

            // The thirteen profile fields are added in declaration order, each followed by its
            // linked object. An empty or unbound field is passed as whatever Get returns, with no
            // check here.
            lstParameter.Add(new ScriptArgument("FirstName", FirstName_ItemProp, typeof(string), FirstName.Get(context), FirstName.Direction.ToString(), true));
            AddLinkedOjbect("FirstName", FirstName_Item.Get(context));
            lstParameter.Add(new ScriptArgument("LastName", LastName_ItemProp, typeof(string), LastName.Get(context), LastName.Direction.ToString(), true));
            AddLinkedOjbect("LastName", LastName_Item.Get(context));
            lstParameter.Add(new ScriptArgument("Title", Title_ItemProp, typeof(string), Title.Get(context), Title.Direction.ToString(), true));
            AddLinkedOjbect("Title", Title_Item.Get(context));
            lstParameter.Add(new ScriptArgument("Department", Department_ItemProp, typeof(string), Department.Get(context), Department.Direction.ToString(), true));
            AddLinkedOjbect("Department", Department_Item.Get(context));
            lstParameter.Add(new ScriptArgument("Office", Office_ItemProp, typeof(string), Office.Get(context), Office.Direction.ToString(), true));
            AddLinkedOjbect("Office", Office_Item.Get(context));
            lstParameter.Add(new ScriptArgument("StreetAddress", StreetAddress_ItemProp, typeof(string), StreetAddress.Get(context), StreetAddress.Direction.ToString(), true));
            AddLinkedOjbect("StreetAddress", StreetAddress_Item.Get(context));
            lstParameter.Add(new ScriptArgument("PostalCode", PostalCode_ItemProp, typeof(string), PostalCode.Get(context), PostalCode.Direction.ToString(), true));
            AddLinkedOjbect("PostalCode", PostalCode_Item.Get(context));
            lstParameter.Add(new ScriptArgument("City", City_ItemProp, typeof(string), City.Get(context), City.Direction.ToString(), true));
            AddLinkedOjbect("City", City_Item.Get(context));
            lstParameter.Add(new ScriptArgument("State", State_ItemProp, typeof(string), State.Get(context), State.Direction.ToString(), true));
            AddLinkedOjbect("State", State_Item.Get(context));
            lstParameter.Add(new ScriptArgument("Country", Country_ItemProp, typeof(string), Country.Get(context), Country.Direction.ToString(), true));
            AddLinkedOjbect("Country", Country_Item.Get(context));
            lstParameter.Add(new ScriptArgument("PhoneNumber", PhoneNumber_ItemProp, typeof(string), PhoneNumber.Get(context), PhoneNumber.Direction.ToString(), true));
            AddLinkedOjbect("PhoneNumber", PhoneNumber_Item.Get(context));
            lstParameter.Add(new ScriptArgument("MobilePhone", MobilePhone_ItemProp, typeof(string), MobilePhone.Get(context), MobilePhone.Direction.ToString(), true));
            AddLinkedOjbect("MobilePhone", MobilePhone_Item.Get(context));
            lstParameter.Add(new ScriptArgument("Fax", Fax_ItemProp, typeof(string), Fax.Get(context), Fax.Direction.ToString(), true));
            AddLinkedOjbect("Fax", Fax_Item.Get(context));
            // The flags are tagged typeof(string), but the Boolean read from the context is what
            // goes into the argument. They use the overload without an item property and have no
            // linked object.
            lstParameter.Add(new ScriptArgument("ForceChangePassword", typeof(string), ForceChangePassword.Get(context), ForceChangePassword.Direction.ToString(), true));
            lstParameter.Add(new ScriptArgument("PasswordNeverExpires", typeof(string), PasswordNeverExpires.Get(context), PasswordNeverExpires.Direction.ToString(), true));
            lstParameter.Add(new ScriptArgument("StrongPasswordRequired", typeof(string), StrongPasswordRequired.Get(context), StrongPasswordRequired.Direction.ToString(), true));

            // Outputs take the context and the OutArgument itself with a false flag, and come
            // after every input.
            lstParameter.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstParameter.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstParameter.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, Results_x64, false));
            // Result is inherited from the base class, not declared here, and is typed Int32 for
            // the script.
            lstParameter.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            // The run gets the list in the order built above. No runspace type is requested, and
            // output is asked for as XML.
            Execute64bit(lstParameter, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
