/*
 * Defines a sealed workflow activity that takes an administrator username, an administrator
 * password and one email address, and declares a long list of outputs for a script run to fill. At
 * design time CacheMetadata checks the three required inputs through their _DisplayArg text. At
 * run time Execute reads each input from the activity context, decrypts the password, wraps every
 * input and every output in a ScriptArgument, registers each input's _Item object under the same
 * name, and passes the whole list to the inherited Execute64bit in one call. Outputs reach the
 * runner as OutArgument objects, not as values.
 */
#region using statements

using System;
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
    /// Sealed, so the argument list built in Execute is the complete set this activity sends;
    /// ValidateRequiredString, AddLinkedOjbect, Execute64bit, m_dicRunParameters and Result all
    /// come from ScriptActivity.
    /// </summary>
    public sealed class UserGetInformation : ScriptActivity
    {  
        #region Activity Parameters
            /// <summary>
            /// RequiredArgumentAttribute makes workflow validation fail when this argument is left
            /// unbound; the designer text in SOffice365AdminUsername_DisplayArg is checked
            /// separately in CacheMetadata.
            /// </summary>
            [RequiredArgumentAttribute]
            public InArgument<string> SOffice365AdminUsername  { get; set; }
            /// <summary>
            /// Designer text for the username; CacheMetadata hands it to ValidateRequiredString,
            /// and Execute never reads it.
            /// </summary>
            public string SOffice365AdminUsername_DisplayArg  { get; set; }
            /// <summary>
            /// Read in Execute and passed to AddLinkedOjbect under the name
            /// "SOffice365AdminUsername", the same name as the value's ScriptArgument, so the two
            /// stay paired by that string.
            /// </summary>
            public InArgument<object> SOffice365AdminUsername_Item  { get; set; }
            /// <summary>
            /// A plain string, not a context-bound argument; Execute passes it as the second
            /// constructor argument of the username's ScriptArgument.
            /// </summary>
            public string SOffice365AdminUsername_ItemProp  { get; set; }
            [RequiredArgumentAttribute]
            public InArgument<Password> SOffice365AdminPassword  { get; set; }
            /// <summary>
            /// Same role as the username companions: design-time text for the required check here,
            /// then an _Item object linked and an _ItemProp string passed in Execute.
            /// </summary>
            public string SOffice365AdminPassword_DisplayArg  { get; set; }
            public InArgument<object> SOffice365AdminPassword_Item  { get; set; }
            public string SOffice365AdminPassword_ItemProp  { get; set; }
            /// <summary>
            /// The only input that is not an administrator credential; Category, DisplayName and
            /// Description shape its property-grid entry, while RequiredArgumentAttribute is
            /// enforced by workflow validation.
            /// </summary>
            [RequiredArgumentAttribute]
            [Category("Inputs")]
            [DisplayName("EmailAddress")]
            [Description("Email Address of the User")]
            public InArgument<string> EmailAddress  { get; set; }
            /// <summary>
            /// These three companions work like the credential ones: the text is checked in
            /// CacheMetadata, and the object and property string are sent in Execute under the name
            /// "EmailAddress".
            /// </summary>
            public string EmailAddress_DisplayArg  { get; set; }
            public InArgument<object> EmailAddress_Item  { get; set; }
            public string EmailAddress_ItemProp  { get; set; }
            /// <summary>
            /// Every member from here down is an OutArgument with no companions; Execute hands each
            /// one, with the context, to a ScriptArgument whose name is the property name.
            /// </summary>
            [Category("Outputs")]
            [DisplayName("AlternateEmailAddresses")]
            [Description("Alternate Email Addresses of the User")]
            public OutArgument<string> AlternateEmailAddresses { get; set; }
            [Category("Outputs")]
            [DisplayName("BlockCredential")]
            [Description("U\tser's block credential status")]
            public OutArgument<string> BlockCredential { get; set; }
            [Category("Outputs")]
            [DisplayName("City")]
            [Description("User's city")]
            public OutArgument<string> City { get; set; }
            [Category("Outputs")]
            [DisplayName("Country")]
            [Description("User's country")]
            public OutArgument<string> Country { get; set; }
            [Category("Outputs")]
            [DisplayName("Department")]
            [Description("User's department")]
            public OutArgument<string> Department { get; set; }
            /// <summary>
            /// Named UserDisplayName because Activity already has a DisplayName property, which the
            /// constructor sets to the caption; the designer still labels this output
            /// "DisplayName", but Execute registers it as "UserDisplayName".
            /// </summary>
            [Category("Outputs")]
            [DisplayName("DisplayName")]
            [Description("UserName of the User")]
            public OutArgument<string> UserDisplayName { get; set; }
            /// <summary>
            /// An ordinary string output; nothing in this class reads it or acts on its content.
            /// </summary>
            [Category("Outputs")]
            [DisplayName("Errors")]
            [Description("Any Errors from the User")]
            public OutArgument<string> Errors { get; set; }
            [Category("Outputs")]
            [DisplayName("Fax")]
            [Description("User's Fax Number")]
            public OutArgument<string> Fax { get; set; }
            [Category("Outputs")]
            [DisplayName("FirstName")]
            [Description("User's First Name")]
            public OutArgument<string> FirstName { get; set; }
            [Category("Outputs")]
            [DisplayName("ImmutableId")]
            [Description("User's Immutable ID")]
            public OutArgument<string> ImmutableId { get; set; }
            [Category("Outputs")]
            [DisplayName("IsBlackberryUser")]
            [Description("Is the user a Black berry User")]
            public OutArgument<bool> IsBlackberryUser { get; set; }
            [Category("Outputs")]
            [DisplayName("IsLicensed")]
            [Description("Is the User Licensed")]
            public OutArgument<bool> IsLicensed { get; set; }
            [Category("Outputs")]
            [DisplayName("LastDirSyncTime")]
            [Description("Last directory synchronized time")]
            public OutArgument<string> LastDirSyncTime { get; set; }
            [Category("Outputs")]
            [DisplayName("LastName")]
            [Description("User's Last Name")]
            public OutArgument<string> LastName { get; set; }
            [Category("Outputs")]
            [DisplayName("LicenseReconciliationNeeded Minutes")]
            [Description("License Reconcilation Needed")]
            public OutArgument<bool> LicenseReconciliationNeeded  { get; set; }
            [Category("Outputs")]
            [DisplayName("Licenses")]
            [Description("Licenses used by the User")]
            public OutArgument<string> Licenses { get; set; }
            [Category("Outputs")]
            [DisplayName("LiveId")]
            [Description("Live ID of the users ")]
            public OutArgument<string> LiveId { get; set; }
            [Category("Outputs")]
            [DisplayName("MobilePhone")]
            [Description("User's Mobile Phone Number")]
            public OutArgument<string> MobilePhone { get; set; }
            [Category("Outputs")]
            [DisplayName("ObjectId")]
            [Description("Object Id of the user")]
            public OutArgument<string> ObjectId { get; set; }
            [Category("Outputs")]
            [DisplayName("Office")]
            [Description("User's Office")]
            public OutArgument<string> Office { get; set; }
            [Category("Outputs")]
            [DisplayName("OverallProvisioningStatus")]
            [Description("Overall Provisioning Status")]
            public OutArgument<string> OverallProvisioningStatus  { get; set; }
            [Category("Outputs")]
            [DisplayName("PasswordNeverExpires")]
            [Description("Whether the Password Never Expires")]
            public OutArgument<string> PasswordNeverExpires { get; set; }
            [Category("Outputs")]
            [DisplayName("PhoneNumber")]
            [Description("User's Phone Number")]
            public OutArgument<string> PhoneNumber { get; set; }
            [Category("Outputs")]
            [DisplayName("PortalSettings")]
            [Description("User's Portal Settings")]
            public OutArgument<string> PortalSettings { get; set; }
            [Category("Outputs")]
            [DisplayName("PostalCode")]
            [Description("User's Postal Code")]
            public OutArgument<string> PostalCode { get; set; }
            [Category("Outputs")]
            [DisplayName("PreferredLanguage")]
            [Description("User's Preferred Language")]
            public OutArgument<string> PreferredLanguage { get; set; }
            [Category("Outputs")]
            [DisplayName("ProxyAddresses")]
            [Description("User's Proxy Addresses")]
            public OutArgument<string> ProxyAddresses  { get; set; }
            [Category("Outputs")]
            [DisplayName("SoftDeletionTimestamp")]
            [Description("User's Soft Deletion Time")]
            public OutArgument<string> SoftDeletionTimestamp { get; set; }
            [Category("Outputs")]
            [DisplayName("State")]
            [Description("User's State")]
            public OutArgument<string> State { get; set; }
            [Category("Outputs")]
            [DisplayName("StreetAddress")]
            [Description("User's Street Address")]
            public OutArgument<string> StreetAddress { get; set; }
            [Category("Outputs")]
            [DisplayName("StrongPasswordRequired")]
            [Description("Whether Strong Password is Required")]
            public OutArgument<string> StrongPasswordRequired { get; set; }
            [Category("Outputs")]
            [DisplayName("Title")]
            [Description("User's Title")]
            public OutArgument<string> Title { get; set; }
            [Category("Outputs")]
            [DisplayName("UsageLocation")]
            [Description("User's Usage location")]
            public OutArgument<string> UsageLocation { get; set; }
            [Category("Outputs")]
            [DisplayName("UserPrincipalName")]
            [Description("User's Principal Name")]
            public OutArgument<string> UserPrincipalName { get; set; }
            [Category("Outputs")]
            [DisplayName("ValidationStatus")]
            [Description("User's Validation Status")]
            public OutArgument<string> ValidationStatus { get; set; }
            /// <summary>
            /// This and the next two members are the generic run outputs that also close the
            /// argument list in UserListImportfromCSV and UserModification; Execute adds them after
            /// the user fields and just before Result.
            /// </summary>
            [Category("Outputs")]
            [DisplayName("OutPut_64")]
            [Description("Output from PowerShell")]
            public OutArgument<string> OutPut_64 { get; set; }
            /// <summary>
            /// The designer label is ResultString_64, but the name given to the runner in Execute
            /// is "ResultString", the property name.
            /// </summary>
            [Category("Outputs")]
            [DisplayName("ResultString_64")]
            [Description("Result of PowerShell result as string")]
            public OutArgument<string> ResultString { get; set;}
            /// <summary>
            /// Declared and registered in Execute as IEnumerable&lt;object&gt; rather than string.
            /// </summary>
            [Category("Outputs")]
            [DisplayName("Results_x64")]
            [Description("Collection of object that was returned by PowerShell")]
            public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set;}
        #endregion

        #region Constructors and destructats

        /// <summary>
        /// Only sets the designer caption from GVCommon.Activity_ResourceText; no argument gets a
        /// default, so each starts as null until the workflow binds it.
        /// </summary>
        public UserGetInformation()
        {
            DisplayName = GVCommon.Activity_ResourceText.UserGetInformation_DisplayName;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Runs the base registration first, then asks ValidateRequiredString to check the
        /// _DisplayArg text of the three required inputs, each paired with its resource label. The
        /// check uses these design-time strings because InArgument values exist only at run time;
        /// outputs are not checked.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

                       
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserGetInformation_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);                          
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserGetInformation_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);                          
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.UserGetInformation_IP_EmailAddress_Label, EmailAddress_DisplayArg);                          
       }

        /// <summary>
        /// Builds one ScriptArgument list in a fixed order: the three inputs, each followed by its
        /// linked object, then every output, then the inherited Result, and only then calls
        /// Execute64bit. Input values are read from the context here, once per run; outputs are
        /// passed as bindings.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            var scriptArgs = new List<ScriptArgument>();
            // Empties the inherited collection before any argument is gathered, so nothing from an
            // earlier run of this activity instance is left in it.
            m_dicRunParameters.Clear();

            // Input form of ScriptArgument: name, _ItemProp string, declared type, value read now,
            // direction text and true; Direction.ToString() on an InArgument gives "In".
            scriptArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            // Linked under the same literal name as the ScriptArgument above; renaming one string
            // means renaming the other to keep them paired.
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

            // The password is decrypted at this point, immediately before being wrapped, and this
            // call adds a seventh argument, false, that the string inputs leave out.
            scriptArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            // Same input form as the username; "EmailAddress" is the name both here and in the
            // AddLinkedOjbect call below.
            scriptArgs.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), EmailAddress.Get(context), EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));
            // Output form of ScriptArgument: name, declared type, the context and the OutArgument
            // object itself, ending with false where the inputs pass true.
            scriptArgs.Add(new ScriptArgument("AlternateEmailAddresses", typeof(string), context, AlternateEmailAddresses, false));
            scriptArgs.Add(new ScriptArgument("BlockCredential", typeof(string), context, BlockCredential, false));
            scriptArgs.Add(new ScriptArgument("City", typeof(string), context, City, false));
            scriptArgs.Add(new ScriptArgument("Country", typeof(string), context, Country, false));
            scriptArgs.Add(new ScriptArgument("Department", typeof(string), context, Department, false));
            scriptArgs.Add(new ScriptArgument("UserDisplayName", typeof(string), context, UserDisplayName, false));
            scriptArgs.Add(new ScriptArgument("Errors", typeof(string), context, Errors, false));
            scriptArgs.Add(new ScriptArgument("Fax", typeof(string), context, Fax, false));
            scriptArgs.Add(new ScriptArgument("FirstName", typeof(string), context, FirstName, false));
            scriptArgs.Add(new ScriptArgument("ImmutableId", typeof(string), context, ImmutableId, false));
            scriptArgs.Add(new ScriptArgument("IsBlackberryUser", typeof(string), context, IsBlackberryUser, false));
            scriptArgs.Add(new ScriptArgument("IsLicensed", typeof(string), context, IsLicensed, false));
            scriptArgs.Add(new ScriptArgument("LastDirSyncTime", typeof(string), context, LastDirSyncTime, false));
            scriptArgs.Add(new ScriptArgument("LastName", typeof(string), context, LastName, false));
            scriptArgs.Add(new ScriptArgument("LicenseReconciliationNeeded", typeof(string), context, LicenseReconciliationNeeded, false));
            scriptArgs.Add(new ScriptArgument("Licenses", typeof(string), context, Licenses, false));
            scriptArgs.Add(new ScriptArgument("LiveId", typeof(string), context, LiveId, false));
            scriptArgs.Add(new ScriptArgument("MobilePhone", typeof(string), context, MobilePhone, false));
            scriptArgs.Add(new ScriptArgument("ObjectId", typeof(string), context, ObjectId, false));
            scriptArgs.Add(new ScriptArgument("Office", typeof(string), context, Office, false));
            scriptArgs.Add(new ScriptArgument("OverallProvisioningStatus", typeof(string), context, OverallProvisioningStatus, false));
            scriptArgs.Add(new ScriptArgument("PasswordNeverExpires", typeof(string), context, PasswordNeverExpires, false));
            scriptArgs.Add(new ScriptArgument("PhoneNumber", typeof(string), context, PhoneNumber, false));
            scriptArgs.Add(new ScriptArgument("PortalSettings", typeof(string), context, PortalSettings, false));
            scriptArgs.Add(new ScriptArgument("PostalCode", typeof(string), context, PostalCode, false));
            scriptArgs.Add(new ScriptArgument("PreferredLanguage", typeof(string), context, PreferredLanguage, false));
            scriptArgs.Add(new ScriptArgument("ProxyAddresses", typeof(string), context, ProxyAddresses, false));
            scriptArgs.Add(new ScriptArgument("SoftDeletionTimestamp", typeof(string), context, SoftDeletionTimestamp, false));
            scriptArgs.Add(new ScriptArgument("State", typeof(string), context, State, false));
            scriptArgs.Add(new ScriptArgument("StreetAddress", typeof(string), context, StreetAddress, false));
            scriptArgs.Add(new ScriptArgument("StrongPasswordRequired", typeof(string), context, StrongPasswordRequired, false));
            scriptArgs.Add(new ScriptArgument("Title", typeof(string), context, Title, false));
            scriptArgs.Add(new ScriptArgument("UsageLocation", typeof(string), context, UsageLocation, false));
            scriptArgs.Add(new ScriptArgument("UserPrincipalName", typeof(string), context, UserPrincipalName, false));
            scriptArgs.Add(new ScriptArgument("ValidationStatus", typeof(string), context, ValidationStatus, false));
            // The generic outputs follow the user fields in the same order they are declared.
            scriptArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            scriptArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            scriptArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));
            // Result is inherited, not declared here; it is registered as int and is the last
            // entry added.
            scriptArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            // Runs the list with RunspaceType.rtNone and OutputType.Xml; nothing after this call
            // touches scriptArgs, so every argument must already be added.
            Execute64bit(scriptArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);

            
        }
        
        #endregion
    }

}
