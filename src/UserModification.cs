/*
 * Defines a sealed workflow activity that takes administrator credentials, a user email address
 * and optional user attributes, including a new password and two bool password flags, and passes
 * them all to a script run. CacheMetadata requires only the credentials and the email address,
 * through their _DisplayArg text. Execute reads every input from the context, decrypts both
 * password values, wraps each input as a ScriptArgument and links the _Item object of each string
 * or password input under the same name, then adds three generic outputs and Result before one
 * Execute64bit call. The two flags get constant defaults in the constructor and have no
 * companions.
 */
#region using statements

using System.Activities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using System.Windows;

#endregion

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed; apart from the three generic outputs and the inherited Result, every argument it
    /// sends is an input.
    /// </summary>
    public sealed class UserModification : ScriptActivity
    {  
        #region Activity Parameters
            /// <summary>
            /// Required admin username, handled as in the other activities: checked by its
            /// _DisplayArg text, linked through _Item, described by _ItemProp.
            /// </summary>
            [RequiredArgumentAttribute]
            public InArgument<string> SOffice365AdminUsername  { get; set; }
            public string SOffice365AdminUsername_DisplayArg  { get; set; }
            public InArgument<object> SOffice365AdminUsername_Item  { get; set; }
            public string SOffice365AdminUsername_ItemProp  { get; set; }
            /// <summary>
            /// Required administrator password; Execute decrypts the stored Password value and
            /// wraps only the decrypted result.
            /// </summary>
            [RequiredArgumentAttribute]
            public InArgument<Password> SOffice365AdminPassword  { get; set; }
            public string SOffice365AdminPassword_DisplayArg  { get; set; }
            public InArgument<object> SOffice365AdminPassword_Item  { get; set; }
            public string SOffice365AdminPassword_ItemProp  { get; set; }
            /// <summary>
            /// The only required per-user input, checked in CacheMetadata; none of the attributes
            /// below carries RequiredArgumentAttribute.
            /// </summary>
            [RequiredArgumentAttribute]
            [Category("Inputs")]
            [DisplayName("UserEmailAddress")]
            [Description("Email Address of the User")]
            public InArgument<string> UserEmailAddress  { get; set; }
            /// <summary>
            /// These companions work the same way: the text is checked in CacheMetadata, and the
            /// object is linked and the property string passed in Execute under "UserEmailAddress".
            /// </summary>
            public string UserEmailAddress_DisplayArg  { get; set; }
            public InArgument<object> UserEmailAddress_Item  { get; set; }
            public string UserEmailAddress_ItemProp  { get; set; }
            /// <summary>
            /// Optional, unlike the administrator password, yet Execute treats it the same way: it
            /// decrypts the value, declares typeof(Password), and adds the seventh false argument.
            /// </summary>
            [Category("Inputs")]
            [DisplayName("Password")]
            [Description("Password of the User")]
            public InArgument<Password> Password { get; set; }
            /// <summary>
            /// The companions of Password follow the string-input pattern; the linked object is
            /// registered under "Password".
            /// </summary>
            public string Password_DisplayArg  { get; set; }
            public InArgument<object> Password_Item  { get; set; }
            public string Password_ItemProp  { get; set; }
            /// <summary>
            /// From here through Fax every attribute follows one pattern: an
            /// InArgument&lt;string&gt; with _DisplayArg, _Item and _ItemProp companions, sent in
            /// Execute by the input form of ScriptArgument and linked under its own property name.
            /// </summary>
            [Category("Inputs")]
            [DisplayName("FirstName")]
            [Description("First Name of the User")]
            public InArgument<string> FirstName { get; set; }
            /// <summary>
            /// The _DisplayArg companions of these optional attributes are never passed to
            /// ValidateRequiredString, so CacheMetadata raises nothing for them.
            /// </summary>
            public string FirstName_DisplayArg  { get; set; }
            public InArgument<object> FirstName_Item  { get; set; }
            public string FirstName_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("LastName")]
            [Description("Last Name of the User")]
            public InArgument<string> LastName { get; set; }
            public string LastName_DisplayArg  { get; set; }
            public InArgument<object> LastName_Item  { get; set; }
            public string LastName_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("Title")]
            [Description("Sets the users title")]
            public InArgument<string> Title { get; set; }
            public string Title_DisplayArg  { get; set; }
            public InArgument<object> Title_Item  { get; set; }
            public string Title_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("Department")]
            [Description("Sets the users Department")]
            public InArgument<string> Department { get; set; }
            public string Department_DisplayArg  { get; set; }
            public InArgument<object> Department_Item  { get; set; }
            public string Department_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("Office")]
            [Description("Sets the user's office")]
            public InArgument<string> Office { get; set; }
            public string Office_DisplayArg  { get; set; }
            public InArgument<object> Office_Item  { get; set; }
            public string Office_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("StreetAddress")]
            [Description("Sets the user's Street Address")]
            public InArgument<string> StreetAddress { get; set; }
            public string StreetAddress_DisplayArg  { get; set; }
            public InArgument<object> StreetAddress_Item  { get; set; }
            public string StreetAddress_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("PostalCode")]
            [Description("Sets the user's Postal Code")]
            public InArgument<string> PostalCode { get; set; }
            public string PostalCode_DisplayArg  { get; set; }
            public InArgument<object> PostalCode_Item  { get; set; }
            public string PostalCode_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("City")]
            [Description("Sets the user's City")]
            public InArgument<string> City { get; set; }
            public string City_DisplayArg  { get; set; }
            public InArgument<object> City_Item  { get; set; }
            public string City_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("State")]
            [Description("Sets the user's State")]
            public InArgument<string> State { get; set; }
            public string State_DisplayArg  { get; set; }
            public InArgument<object> State_Item  { get; set; }
            public string State_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("Country")]
            [Description("Sets the user's Country")]
            public InArgument<string> Country { get; set; }
            public string Country_DisplayArg  { get; set; }
            public InArgument<object> Country_Item  { get; set; }
            public string Country_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("PhoneNumber")]
            [Description("Sets the user's Phone Number")]
            public InArgument<string> PhoneNumber { get; set; }
            public string PhoneNumber_DisplayArg  { get; set; }
            public InArgument<object> PhoneNumber_Item  { get; set; }
            public string PhoneNumber_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("MobilePhone")]
            [Description("Sets the user's Mobile Number")]
            public InArgument<string> MobilePhone { get; set; }
            public string MobilePhone_DisplayArg  { get; set; }
            public InArgument<object> MobilePhone_Item  { get; set; }
            public string MobilePhone_ItemProp  { get; set; }
            [Category("Inputs")]
            [DisplayName("Fax")]
            [Description("Sets the user's fax number")]
            public InArgument<string> Fax { get; set; }
            public string Fax_DisplayArg  { get; set; }
            public InArgument<object> Fax_Item  { get; set; }
            public string Fax_ItemProp  { get; set; }
            /// <summary>
            /// Bool flags with no companions: Execute passes them through a shorter ScriptArgument
            /// form without an _ItemProp string and registers no linked object for them.
            /// </summary>
            [Category("Inputs")]
            [DisplayName("PasswordNeverExpires")]
            [Description("Whether the Password Never Expires")]
            public InArgument<bool> PasswordNeverExpires { get; set; }
            /// <summary>
            /// Defaulted to true in the constructor, the opposite of PasswordNeverExpires.
            /// </summary>
            [Category("Inputs")]
            [DisplayName("StrongPasswordRequired")]
            [Description("Whether the strong Password is Required")]
            public InArgument<bool> StrongPasswordRequired { get; set; }
            [Category("Outputs")]
            [DisplayName("OutPut_64")]
            [Description("Output from PowerShell")]
            public OutArgument<string> OutPut_64 { get; set; }
            [Category("Outputs")]
            [DisplayName("ResultString_64")]
            [Description("Result of PowerShell result as string")]
            public OutArgument<string> ResultString { get; set;}
            [Category("Outputs")]
            [DisplayName("Results_x64")]
            [Description("Collection of object that was returned by PowerShell")]
            public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set;}
        #endregion

        #region Constructors and destructats

        /// <summary>
        /// Besides the caption, gives the two bool flags their defaults; every other argument
        /// starts as null.
        /// </summary>
        public UserModification()
        {
            DisplayName = GVCommon.Activity_ResourceText.UserModification_DisplayName;
            // A bool literal converts implicitly to InArgument<bool>, so this binds a constant
            // false that the workflow can replace.
            PasswordNeverExpires = false;
            // Constant true; with no override, Execute sends true for StrongPasswordRequired and
            // false for PasswordNeverExpires.
            StrongPasswordRequired = true;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Validates only three _DisplayArg strings: the admin username, the admin password and the
        /// user email address. The new password, the attributes and the two flags have no
        /// design-time check here.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

                       
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserModification_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);                          
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserModification_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);                          
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserModification_IP_UserEmailAddress_Label, UserEmailAddress_DisplayArg);                          
       }

        /// <summary>
        /// Adds every input in declared order, each followed by its linked object except for the
        /// two flags, then the generic outputs and Result, and makes one Execute64bit call at the
        /// end.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            var scriptArgs = new List<ScriptArgument>();
            // Emptied before anything is gathered, so entries from an earlier run of this instance
            // are gone.
            m_dicRunParameters.Clear();

            scriptArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

            // The administrator password is decrypted here, immediately before being wrapped, and
            // carries the seventh false argument.
            scriptArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            // "UserEmailAddress" is used both as the ScriptArgument name and as the linked-object
            // name below.
            scriptArgs.Add(new ScriptArgument("UserEmailAddress", UserEmailAddress_ItemProp, typeof(string), UserEmailAddress.Get(context), UserEmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("UserEmailAddress", UserEmailAddress_Item.Get(context));

            // this.Password names the property plainly while the type Password appears on the same
            // line in typeof(Password); its value is decrypted before wrapping, like the admin
            // password.
            scriptArgs.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt(this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            AddLinkedOjbect("Password", Password_Item.Get(context));

            // Each attribute pair repeats this shape; when adding one, the literal name must match
            // in both calls, and its _ItemProp and _Item go with it.
            scriptArgs.Add(new ScriptArgument("FirstName", FirstName_ItemProp, typeof(string), FirstName.Get(context), FirstName.Direction.ToString(), true));
            AddLinkedOjbect("FirstName", FirstName_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("LastName", LastName_ItemProp, typeof(string), LastName.Get(context), LastName.Direction.ToString(), true));
            AddLinkedOjbect("LastName", LastName_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("Title", Title_ItemProp, typeof(string), Title.Get(context), Title.Direction.ToString(), true));
            AddLinkedOjbect("Title", Title_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("Department", Department_ItemProp, typeof(string), Department.Get(context), Department.Direction.ToString(), true));
            AddLinkedOjbect("Department", Department_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("Office", Office_ItemProp, typeof(string), Office.Get(context), Office.Direction.ToString(), true));
            AddLinkedOjbect("Office", Office_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("StreetAddress", StreetAddress_ItemProp, typeof(string), StreetAddress.Get(context), StreetAddress.Direction.ToString(), true));
            AddLinkedOjbect("StreetAddress", StreetAddress_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("PostalCode", PostalCode_ItemProp, typeof(string), PostalCode.Get(context), PostalCode.Direction.ToString(), true));
            AddLinkedOjbect("PostalCode", PostalCode_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("City", City_ItemProp, typeof(string), City.Get(context), City.Direction.ToString(), true));
            AddLinkedOjbect("City", City_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("State", State_ItemProp, typeof(string), State.Get(context), State.Direction.ToString(), true));
            AddLinkedOjbect("State", State_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("Country", Country_ItemProp, typeof(string), Country.Get(context), Country.Direction.ToString(), true));
            AddLinkedOjbect("Country", Country_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("PhoneNumber", PhoneNumber_ItemProp, typeof(string), PhoneNumber.Get(context), PhoneNumber.Direction.ToString(), true));
            AddLinkedOjbect("PhoneNumber", PhoneNumber_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("MobilePhone", MobilePhone_ItemProp, typeof(string), MobilePhone.Get(context), MobilePhone.Direction.ToString(), true));
            AddLinkedOjbect("MobilePhone", MobilePhone_Item.Get(context));

            scriptArgs.Add(new ScriptArgument("Fax", Fax_ItemProp, typeof(string), Fax.Get(context), Fax.Direction.ToString(), true));
            AddLinkedOjbect("Fax", Fax_Item.Get(context));

            // Shorter form: name, typeof(bool), value read now and direction text "In", with no
            // _ItemProp; with the constructor default this sends false.
            scriptArgs.Add(new ScriptArgument("PasswordNeverExpires", typeof(bool), PasswordNeverExpires.Get(context), PasswordNeverExpires.Direction.ToString(), true));
            // Same form; sends true unless the workflow rebinds the argument.
            scriptArgs.Add(new ScriptArgument("StrongPasswordRequired", typeof(bool), StrongPasswordRequired.Get(context), StrongPasswordRequired.Direction.ToString(), true));
            // The generic outputs are added only after every input, as OutArgument objects with
            // the context.
            scriptArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            scriptArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            scriptArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));
            // The inherited Result, registered as int, is the last entry before the run.
            scriptArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            // Runs the complete list with RunspaceType.rtNone and OutputType.Xml; nothing
            // afterwards reads or changes scriptArgs.
            Execute64bit(scriptArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);

            
        }
        
        #endregion
    }

}
