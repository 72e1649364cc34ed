/*
 * Defines an activity that reads a long list of mailbox properties for one address, using admin
 * credentials, through Execute64bit. CacheMetadata requires only the admin user name and password;
 * the address has no design-time check. Execute clears m_dicRunParameters and adds the three
 * inputs with their linked _Item objects. It then appends one output entry per property, plus
 * OutPut_64, ResultString, Results_x64 and Result, and runs with rtNone and XML output. The output
 * entries repeat the declaration order below, each keyed by its own property name.
 */
using System.Collections.Generic;
using System.Windows;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class MailboxesGetInformation : ScriptActivity
    {
        /// <summary>
        /// Each of the three inputs is a group of four properties: the value, the DisplayArg text
        /// that is checked, the _Item object linked at run time, and the ItemProp string passed to
        /// its ScriptArgument.
        /// </summary>
        public InArgument<string> SOffice365AdminUsername{get;set;}
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Typed Password; the value is decrypted in Execute before it joins the argument list.
        /// </summary>
        public InArgument<Password> SOffice365AdminPassword{get;set;}
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        /// <summary>
        /// Not listed in CacheMetadata, so an empty design-time address is accepted and Execute
        /// still reads this argument and links EmailAddress_Item.
        /// </summary>
        public InArgument<string> EmailAddress{get;set;}
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }

        /// <summary>
        /// Forty-two outputs follow, every one typed string, so flags and sizes such as
        /// IsMailboxEnabled or MaxSendSize reach the workflow as text and must be parsed by
        /// whatever reads them.
        /// </summary>
        public OutArgument<string> Name { get; set; }
        public OutArgument<string> Database { get; set; }
        public OutArgument<string> UseDatabaseRetentionDefaults { get; set; }
        public OutArgument<string> ExchangeGuid { get; set; }
        public OutArgument<string> IsMailboxEnabled { get; set; }
        public OutArgument<string> ProhibitSendQuota { get; set; }
        public OutArgument<string> ProhibitSendReceiveQuota { get; set; }
        public OutArgument<string> RecoverableItemsQuota { get; set; }
        public OutArgument<string> RecoverableItemsWarningQuota { get; set; }
        public OutArgument<string> CalendarLoggingQuota { get; set; }
        /// <summary>
        /// The Is* and Has* outputs hold text like any other output here, so a condition must
        /// compare strings rather than test a bool.
        /// </summary>
        public OutArgument<string> IsResource { get; set; }
        public OutArgument<string> IsLinked { get; set; }
        public OutArgument<string> IsShared { get; set; }
        public OutArgument<string> SamAccountName { get; set; }
        public OutArgument<string> ServerName { get; set; }
        public OutArgument<string> UseDatabaseQuotaDefaults { get; set; }
        public OutArgument<string> IssueWarningQuota { get; set; }
        public OutArgument<string> RulesQuota { get; set; }
        /// <summary>
        /// Identity values (UserPrincipalName, WindowsLiveID and MicrosoftOnlineServicesID) are
        /// separate outputs, each with its own entry of the same name in Execute.
        /// </summary>
        public OutArgument<string> UserPrincipalName { get; set; }
        public OutArgument<string> WindowsLiveID { get; set; }
        public OutArgument<string> MicrosoftOnlineServicesID { get; set; }
        public OutArgument<string> IsPersonToPersonTextMessagingEnabled { get; set; }
        public OutArgument<string> IsMachineToPersonTextMessagingEnabled { get; set; }
        public OutArgument<string> SKUAssigned { get; set; }
        public OutArgument<string> WhenMailboxCreated { get; set; }
        public OutArgument<string> HasPicture { get; set; }
        public OutArgument<string> HasSpokenName { get; set; }
        public OutArgument<string> Alias { get; set; }
        /// <summary>
        /// Activity already has a DisplayName member that the constructor sets to the resource
        /// title, so a property of that name here would hide it. The output therefore uses a
        /// different name, and the same key is used in Execute.
        /// </summary>
        public OutArgument<string> MailboxDisplayName { get; set; }
        public OutArgument<string> ExternalDirectoryObjectId { get; set; }
        public OutArgument<string> HiddenFromAddressListsEnabled { get; set; }
        public OutArgument<string> MaxSendSize { get; set; }
        public OutArgument<string> MaxReceiveSize { get; set; }
        public OutArgument<string> ModerationEnabled { get; set; }
        public OutArgument<string> PrimarySmtpAddress { get; set; }
        public OutArgument<string> RecipientType { get; set; }
        public OutArgument<string> RecipientTypeDetails { get; set; }
        public OutArgument<string> RequireSenderAuthenticationEnabled { get; set; }
        public OutArgument<string> SimpleDisplayName { get; set; }
        public OutArgument<string> SendModerationNotifications { get; set; }
        public OutArgument<string> WindowsEmailAddress { get; set; }
        /// <summary>
        /// Last of the named outputs; adding one means a new property here and a matching entry in
        /// Execute with the same string key.
        /// </summary>
        public OutArgument<string> Identity { get; set; }

        /// <summary>
        /// The trio shared with the other mailbox activities, bound after the named outputs and
        /// before the inherited Result.
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public MailboxesGetInformation ( )
        {
            this . DisplayName = GVCommon . Activity_ResourceText . MailboxesGetInformation_DisplayName;
        }

        protected override void CacheMetadata ( NativeActivityMetadata metadata )
        {
            base . CacheMetadata ( metadata );
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . MailboxesGetInformation_IP_SOffice365AdminUsername_Label,SOffice365AdminUsername_DisplayArg );
            // Only two inputs are checked; EmailAddress is left out, unlike the address in
            // IsMailboxForwardedOffice365.
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . MailboxesGetInformation_IP_SOffice365AdminPassword_Label,SOffice365AdminPassword_DisplayArg );
        }

        //Execute() es invocado por un motor de flujo de trabajo cuando la actividad se programa para la ejecución, 
        //por ejemplo, por el BookmarkResumptionHelper cuando se transfiere el control hacia una actividad.
        protected override void Execute ( NativeActivityContext context )
        {
            var arguments = new List<ScriptArgument>();
            // Cleared so the three AddLinkedOjbect calls below start from an empty set for this
            // run.
            m_dicRunParameters . Clear ( );

            // Input entries carry the ItemProp string as their second argument and end with true.
            arguments . Add ( new ScriptArgument ( "SOffice365AdminUsername" ,SOffice365AdminUsername_ItemProp ,typeof(string) ,SOffice365AdminUsername . Get ( context ) ,SOffice365AdminUsername . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "SOffice365AdminUsername",SOffice365AdminUsername_Item . Get ( context ) );
            // The password is decrypted before it is stored, and this entry alone takes an extra
            // trailing false after the input flag that the other password entries in this document
            // do not pass.
            arguments . Add ( new ScriptArgument ( "SOffice365AdminPassword" ,SOffice365AdminPassword_ItemProp ,typeof(Password) ,EncryptUtil . Decrypt ( SOffice365AdminPassword . Get ( context ) ) ,SOffice365AdminPassword . Direction . ToString ( ) ,true ,false ) );
            AddLinkedOjbect ( "SOffice365AdminPassword",SOffice365AdminPassword_Item . Get ( context ) );
            arguments . Add ( new ScriptArgument ( "EmailAddress" ,EmailAddress_ItemProp ,typeof(string) ,EmailAddress . Get ( context ) ,EmailAddress . Direction . ToString ( ) ,true ) );
            // Linked under "EmailAddress" even when the address was left empty at design time.
            AddLinkedOjbect ( "EmailAddress",EmailAddress_Item . Get ( context ) );

            // One entry per output property, in the same order as the declarations; each takes the
            // context and the OutArgument and ends with false.
            arguments . Add ( new ScriptArgument ( "Name" ,typeof(string) ,context ,Name ,false ) );
            arguments . Add ( new ScriptArgument ( "Database" ,typeof(string) ,context ,Database ,false ) );
            arguments . Add ( new ScriptArgument ( "UseDatabaseRetentionDefaults" ,typeof(string) ,context ,UseDatabaseRetentionDefaults ,false ) );
            arguments . Add ( new ScriptArgument ( "ExchangeGuid" ,typeof(string) ,context ,ExchangeGuid ,false ) );
            arguments . Add ( new ScriptArgument ( "IsMailboxEnabled" ,typeof(string) ,context ,IsMailboxEnabled ,false ) );
            arguments . Add ( new ScriptArgument ( "ProhibitSendQuota" ,typeof(string) ,context ,ProhibitSendQuota ,false ) );
            arguments . Add ( new ScriptArgument ( "ProhibitSendReceiveQuota" ,typeof(string) ,context ,ProhibitSendReceiveQuota ,false ) );
            arguments . Add ( new ScriptArgument ( "RecoverableItemsQuota" ,typeof(string) ,context ,RecoverableItemsQuota ,false ) );
            arguments . Add ( new ScriptArgument ( "RecoverableItemsWarningQuota" ,typeof(string) ,context ,RecoverableItemsWarningQuota ,false ) );
            arguments . Add ( new ScriptArgument ( "CalendarLoggingQuota" ,typeof(string) ,context ,CalendarLoggingQuota ,false ) );
            arguments . Add ( new ScriptArgument ( "IsResource" ,typeof(string) ,context ,IsResource ,false ) );
            arguments . Add ( new ScriptArgument ( "IsLinked" ,typeof(string) ,context ,IsLinked ,false ) );
            // The name string must match the property name exactly; a mismatch here would bind the
            // wrong output without any compile error.
            arguments . Add ( new ScriptArgument ( "IsShared" ,typeof(string) ,context ,IsShared ,false ) );
            arguments . Add ( new ScriptArgument ( "SamAccountName" ,typeof(string) ,context ,SamAccountName ,false ) );
            arguments . Add ( new ScriptArgument ( "ServerName" ,typeof(string) ,context ,ServerName ,false ) );
            arguments . Add ( new ScriptArgument ( "UseDatabaseQuotaDefaults" ,typeof(string) ,context ,UseDatabaseQuotaDefaults ,false ) );
            arguments . Add ( new ScriptArgument ( "IssueWarningQuota" ,typeof(string) ,context ,IssueWarningQuota ,false ) );
            arguments . Add ( new ScriptArgument ( "RulesQuota" ,typeof(string) ,context ,RulesQuota ,false ) );
            arguments . Add ( new ScriptArgument ( "UserPrincipalName" ,typeof(string) ,context ,UserPrincipalName ,false ) );
            arguments . Add ( new ScriptArgument ( "WindowsLiveID" ,typeof(string) ,context ,WindowsLiveID ,false ) );
            arguments . Add ( new ScriptArgument ( "MicrosoftOnlineServicesID" ,typeof(string) ,context ,MicrosoftOnlineServicesID ,false ) );
            arguments . Add ( new ScriptArgument ( "IsPersonToPersonTextMessagingEnabled" ,typeof(string) ,context ,IsPersonToPersonTextMessagingEnabled ,false ) );
            // Every named output is declared typeof(string), matching its OutArgument<string>
            // property, so no entry here needs a type conversion.
            arguments . Add ( new ScriptArgument ( "IsMachineToPersonTextMessagingEnabled" ,typeof(string) ,context ,IsMachineToPersonTextMessagingEnabled ,false ) );
            arguments . Add ( new ScriptArgument ( "SKUAssigned" ,typeof(string) ,context ,SKUAssigned ,false ) );
            arguments . Add ( new ScriptArgument ( "WhenMailboxCreated" ,typeof(string) ,context ,WhenMailboxCreated ,false ) );
            arguments . Add ( new ScriptArgument ( "HasPicture" ,typeof(string) ,context ,HasPicture ,false ) );
            arguments . Add ( new ScriptArgument ( "HasSpokenName" ,typeof(string) ,context ,HasSpokenName ,false ) );
            arguments . Add ( new ScriptArgument ( "Alias" ,typeof(string) ,context ,Alias ,false ) );
            arguments . Add ( new ScriptArgument ( "MailboxDisplayName" ,typeof(string) ,context ,MailboxDisplayName ,false ) );
            arguments . Add ( new ScriptArgument ( "ExternalDirectoryObjectId" ,typeof(string) ,context ,ExternalDirectoryObjectId ,false ) );
            arguments . Add ( new ScriptArgument ( "HiddenFromAddressListsEnabled" ,typeof(string) ,context ,HiddenFromAddressListsEnabled ,false ) );
            arguments . Add ( new ScriptArgument ( "MaxSendSize" ,typeof(string) ,context ,MaxSendSize ,false ) );
            // Size outputs such as MaxSendSize and MaxReceiveSize come back as text, in whatever
            // format fills ResultString and the other outputs.
            arguments . Add ( new ScriptArgument ( "MaxReceiveSize" ,typeof(string) ,context ,MaxReceiveSize ,false ) );
            arguments . Add ( new ScriptArgument ( "ModerationEnabled" ,typeof(string) ,context ,ModerationEnabled ,false ) );
            arguments . Add ( new ScriptArgument ( "PrimarySmtpAddress" ,typeof(string) ,context ,PrimarySmtpAddress ,false ) );
            arguments . Add ( new ScriptArgument ( "RecipientType" ,typeof(string) ,context ,RecipientType ,false ) );
            arguments . Add ( new ScriptArgument ( "RecipientTypeDetails" ,typeof(string) ,context ,RecipientTypeDetails ,false ) );
            arguments . Add ( new ScriptArgument ( "RequireSenderAuthenticationEnabled" ,typeof(string) ,context ,RequireSenderAuthenticationEnabled ,false ) );
            arguments . Add ( new ScriptArgument ( "SimpleDisplayName" ,typeof(string) ,context ,SimpleDisplayName ,false ) );
            arguments . Add ( new ScriptArgument ( "SendModerationNotifications" ,typeof(string) ,context ,SendModerationNotifications ,false ) );
            arguments . Add ( new ScriptArgument ( "WindowsEmailAddress" ,typeof(string) ,context ,WindowsEmailAddress ,false ) );
            // The final named output; the shared trio and Result are appended after it, in the
            // same order as in the other mailbox activities.
            arguments . Add ( new ScriptArgument ( "Identity" ,typeof(string) ,context ,Identity ,false ) );
            arguments . Add ( new ScriptArgument ( "OutPut_64" ,typeof(string) ,context ,OutPut_64 ,false ) );
            arguments . Add ( new ScriptArgument ( "ResultString" ,typeof(string) ,context ,ResultString ,false ) );
            // The only output whose declared type is IEnumerable<object> instead of string,
            // mirroring the Results_x64 property.
            arguments . Add ( new ScriptArgument ( "Results_x64" ,typeof(IEnumerable<object>) ,context ,Results_x64 ,false ) );
            // Result is the inherited int output, added last as in every Execute in this document.
            arguments . Add ( new ScriptArgument ( "Result" ,typeof(int) ,context ,Result ,false ) );

            // Runs the collected list with rtNone and OutputType.Xml, the same call and settings
            // as the two forwarding activities.
            Execute64bit ( arguments ,ExecutionEngineEnums . RunspaceType . rtNone,OutputType . Xml );
        }

    }
}
