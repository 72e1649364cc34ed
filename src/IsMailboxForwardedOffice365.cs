/*
 * Defines an activity that queries the forwarding state of one mailbox. It takes an admin user
 * name, an encrypted admin password and a mailbox address, and runs them through Execute64bit.
 * CacheMetadata requires all three inputs by their DisplayArg text. Execute clears
 * m_dicRunParameters and adds each input with its linked _Item object, then binds three forwarding
 * outputs and the four common outputs. The inputs and outputs are handled the same way as in
 * EnableMailboxForwarding, minus the FwdAndDeliver flag and the address to forward to.
 */
using System.Collections.Generic;
using System.Activities;
using System.Windows;

namespace PolicyExecutor
{
    public sealed class IsMailboxForwardedOffice365 : ScriptActivity
    {
        public InArgument<string> SOffice365AdminUsername{get;set;}
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Holds a Password value, not a string; Execute decrypts it into the argument list.
        /// </summary>
        public InArgument<Password> SOffice365AdminPassword{get;set;}
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        public InArgument<string> EmailOfMailbox{get;set;}
        public string EmailOfMailbox_DisplayArg { get; set; }
        public InArgument<object> EmailOfMailbox_Item { get; set; }
        public string EmailOfMailbox_ItemProp { get; set; }

        /// <summary>
        /// All three findings are typed string, so a workflow that branches on IsMailboxForwarded
        /// or DeliverToMailboxAndForward compares text, not a bool.
        /// </summary>
        public OutArgument<string> IsMailboxForwarded { get; set; }
        public OutArgument<string> ForwardedAddresses { get; set; }
        public OutArgument<string> DeliverToMailboxAndForward { get; set; }

        /// <summary>
        /// The same output trio appears in each mailbox activity in this document, and each one is
        /// appended just before Result.
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public IsMailboxForwardedOffice365 ( )
        {
            this . DisplayName = GVCommon . Activity_ResourceText . IsMailboxForwardedOffice365_DisplayName;
        }

        /// <summary>
        /// All three inputs are required here, including the mailbox address;
        /// MailboxesGetInformation leaves its address unchecked.
        /// </summary>
        protected override void CacheMetadata ( NativeActivityMetadata metadata )
        {
            base . CacheMetadata ( metadata );
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . IsMailboxForwardedOffice365_IP_SOffice365AdminUsername_Label,SOffice365AdminUsername_DisplayArg );
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . IsMailboxForwardedOffice365_IP_SOffice365AdminPassword_Label,SOffice365AdminPassword_DisplayArg );
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . IsMailboxForwardedOffice365_IP_EmailOfMailbox_Label,EmailOfMailbox_DisplayArg );
        }

        //Execute() es invocado por un motor de flujo de trabajo cuando la actividad se programa para la ejecución, 
        //por ejemplo, por el BookmarkResumptionHelper cuando se transfiere el control hacia una actividad.
        protected override void Execute ( NativeActivityContext context )
        {
            var arguments = new List<ScriptArgument>();
            // Cleared so that no linked objects from an earlier run of this instance remain when
            // the three inputs add theirs.
            m_dicRunParameters . Clear ( );

            arguments . Add ( new ScriptArgument ( "SOffice365AdminUsername" ,SOffice365AdminUsername_ItemProp ,typeof(string) ,SOffice365AdminUsername . Get ( context ) ,SOffice365AdminUsername . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "SOffice365AdminUsername" ,SOffice365AdminUsername_Item . Get ( context ) );
            // EncryptUtil.Decrypt is applied to the value at run time, so the list receives the
            // decrypted password while the declared type remains Password.
            arguments . Add ( new ScriptArgument ( "SOffice365AdminPassword" ,SOffice365AdminPassword_ItemProp ,typeof(Password) ,EncryptUtil . Decrypt ( SOffice365AdminPassword . Get ( context ) ) ,SOffice365AdminPassword . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "SOffice365AdminPassword" ,SOffice365AdminPassword_Item . Get ( context ) );
            arguments . Add ( new ScriptArgument ( "EmailOfMailbox" ,EmailOfMailbox_ItemProp ,typeof(string) ,EmailOfMailbox . Get ( context ) ,EmailOfMailbox . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "EmailOfMailbox" ,EmailOfMailbox_Item . Get ( context ) );

            // Output entries take the context and the OutArgument itself, not a value, and end
            // with false; input entries above end with true.
            arguments . Add ( new ScriptArgument ( "IsMailboxForwarded" ,typeof(string) ,context ,IsMailboxForwarded ,false ) );
            arguments . Add ( new ScriptArgument ( "ForwardedAddresses" ,typeof(string) ,context ,ForwardedAddresses ,false ) );
            arguments . Add ( new ScriptArgument ( "DeliverToMailboxAndForward" ,typeof(string) ,context ,DeliverToMailboxAndForward ,false ) );
            arguments . Add ( new ScriptArgument ( "OutPut_64" ,typeof(string) ,context ,OutPut_64 ,false ) );
            arguments . Add ( new ScriptArgument ( "ResultString" ,typeof(string) ,context ,ResultString ,false ) );
            arguments . Add ( new ScriptArgument ( "Results_x64" ,typeof(IEnumerable<object>) ,context ,Results_x64 ,false ) );
            arguments . Add ( new ScriptArgument ( "Result" ,typeof(int) ,context ,Result ,false ) );

            // Runs with the same settings as the forwarding activity, rtNone and XML output; the
            // VM activities use ExecuteDebug instead.
            Execute64bit ( arguments ,ExecutionEngineEnums . RunspaceType . rtNone,OutputType . Xml );
        }

    }
}
