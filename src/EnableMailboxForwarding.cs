/*
 * Defines an activity that collects an admin user name and password, a mailbox address, a target
 * address and a FwdAndDeliver flag, and passes them with four outputs to Execute64bit. Each text
 * input comes as a group of four properties. CacheMetadata checks the DisplayArg of all four text
 * inputs. Execute clears m_dicRunParameters and adds the inputs in declaration order, with the
 * password decrypted first and each _Item object linked under the input's name. It then appends
 * OutPut_64, ResultString, Results_x64 and Result, and runs with RunspaceType.rtNone and
 * OutputType.Xml.
 */
using System.Activities;
using System.Collections.Generic;
using System.Windows;

namespace PolicyExecutor
{
    public sealed class EnableMailboxForwarding : ScriptActivity
    {
        /// <summary>
        /// In each group, the InArgument is read in Execute and DisplayArg goes to
        /// ValidateRequiredString. The _Item object is passed to AddLinkedOjbect, and ItemProp is
        /// the second ScriptArgument constructor argument.
        /// </summary>
        public InArgument<string> SOffice365AdminUsername{get;set;}
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        public InArgument<Password> SOffice365AdminPassword{get;set;}
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        public InArgument<string> EmailOfMailbox{get;set;}
        public string EmailOfMailbox_DisplayArg { get; set; }
        public InArgument<object> EmailOfMailbox_Item { get; set; }
        public string EmailOfMailbox_ItemProp { get; set; }

        public InArgument<string> EmailToFwdTo{get;set;}
        public string EmailToFwdTo_DisplayArg { get; set; }
        public InArgument<object> EmailToFwdTo_Item { get; set; }
        public string EmailToFwdTo_ItemProp { get; set; }

        /// <summary>
        /// RequiredArgument makes the workflow runtime reject an unbound FwdAndDeliver; the
        /// constructor binds it, so only a designer that clears it triggers the error.
        /// </summary>
        [RequiredArgument] public InArgument<bool> FwdAndDeliver{get;set;}

        /// <summary>
        /// Bound to the four output entries Execute appends after the inputs; their values are
        /// filled in by the base class after the run.
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public EnableMailboxForwarding ( )
        {
            this . DisplayName = GVCommon . Activity_ResourceText . EnableMailboxForwarding_DisplayName;
            // The default is true, so a fresh activity both forwards and keeps delivery unless the
            // designer changes it.
            FwdAndDeliver = true;
        }

        protected override void CacheMetadata ( NativeActivityMetadata metadata )
        {
            base . CacheMetadata ( metadata );
            // The check is applied to DisplayArg strings, so an input counts as filled by its
            // design-time text, not by a value computed at run time.
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . EnableMailboxForwarding_IP_SOffice365AdminUsername_Label,SOffice365AdminUsername_DisplayArg );
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . EnableMailboxForwarding_IP_SOffice365AdminPassword_Label,SOffice365AdminPassword_DisplayArg );
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . EnableMailboxForwarding_IP_EmailOfMailbox_Label,EmailOfMailbox_DisplayArg );
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . EnableMailboxForwarding_IP_EmailToFwdTo_Label,EmailToFwdTo_DisplayArg );
        }

        //Execute() es invocado por un motor de flujo de trabajo cuando la actividad se programa para la ejecución, 
        //por ejemplo, por el BookmarkResumptionHelper cuando se transfiere el control hacia una actividad.
        protected override void Execute ( NativeActivityContext context )
        {
            var arguments = new List<ScriptArgument>();
            // Emptied before any AddLinkedOjbect call so keys from an earlier run of this instance
            // do not remain.
            m_dicRunParameters . Clear ( );

            arguments . Add ( new ScriptArgument ( "SOffice365AdminUsername" ,SOffice365AdminUsername_ItemProp ,typeof(string) ,SOffice365AdminUsername . Get ( context ) ,SOffice365AdminUsername . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "SOffice365AdminUsername" ,SOffice365AdminUsername_Item . Get ( context ) );
            // The value read from the argument is passed through EncryptUtil.Decrypt before it
            // enters the list, while the declared type stays Password.
            arguments . Add ( new ScriptArgument ( "SOffice365AdminPassword" ,SOffice365AdminPassword_ItemProp ,typeof(Password) ,EncryptUtil . Decrypt ( SOffice365AdminPassword . Get ( context ) ) ,SOffice365AdminPassword . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "SOffice365AdminPassword" ,SOffice365AdminPassword_Item . Get ( context ) );
            arguments . Add ( new ScriptArgument ( "EmailOfMailbox" ,EmailOfMailbox_ItemProp ,typeof(string) ,EmailOfMailbox . Get ( context ) ,EmailOfMailbox . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "EmailOfMailbox" ,EmailOfMailbox_Item . Get ( context ) );
            arguments . Add ( new ScriptArgument ( "EmailToFwdTo" ,EmailToFwdTo_ItemProp ,typeof(string) ,EmailToFwdTo . Get ( context ) ,EmailToFwdTo . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "EmailToFwdTo" ,EmailToFwdTo_Item . Get ( context ) );
            // FwdAndDeliver has no _Item or ItemProp companion, so it uses the shorter constructor
            // and no linked object is added.
            arguments . Add ( new ScriptArgument ( "FwdAndDeliver" ,typeof(string) ,FwdAndDeliver . Get ( context ) ,FwdAndDeliver . Direction . ToString ( ) ,true ) );

            arguments . Add ( new ScriptArgument ( "OutPut_64" ,typeof(string) ,context ,OutPut_64 ,false ) );
            arguments . Add ( new ScriptArgument ( "ResultString" ,typeof(string) ,context ,ResultString ,false ) );
            arguments . Add ( new ScriptArgument ( "Results_x64" ,typeof(IEnumerable<object>) ,context ,Results_x64 ,false ) );
            arguments . Add ( new ScriptArgument ( "Result" ,typeof(int) ,context ,Result ,false ) );

            // The VM activities use ExecuteDebug; this one calls Execute64bit, with the
            // no-runspace setting and XML output chosen here.
            Execute64bit ( arguments ,ExecutionEngineEnums . RunspaceType . rtNone,OutputType . Xml );
        }

    }
}
