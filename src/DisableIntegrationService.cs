/*
 * Defines a workflow activity that takes a VM name, a DisableAllServices flag and a ServiceName,
 * and hands them on to ExecuteDebug as a list of ScriptArgument entries. At design time
 * CacheMetadata requires a VM name, and it also requires a ServiceName while the flag's expression
 * reads False. At run time Execute first clears m_dicRunParameters, then adds each input, then the
 * inherited Result output.
 */
using System.Collections.Generic;
using System.Activities;
using System.Windows;
using System.Activities.Validation;

namespace PolicyExecutor
{
    public sealed class DisableIntegrationService : ScriptActivity
    {
        public InArgument<string> VMName{get;set;}
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }

        /// <summary>
        /// With the constructor's default the flag is a literal false, so a fresh activity starts
        /// with the ServiceName check active.
        /// </summary>
        public InArgument<bool> DisableAllServices { get; set; }
        public InArgument<string> ServiceName { get; set; }

        public DisableIntegrationService ( )
        {
            DisplayName = GVCommon . Activity_ResourceText . DisableIntegrationService_DisplayName;
            DisableAllServices = false;
        }

        protected override void CacheMetadata ( NativeActivityMetadata metadata )
        {
            base . CacheMetadata ( metadata );

            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . DisableIntegrationService_IP_VMName_Label,VMName_DisplayArg );

            // The test compares the expression's text, not its run-time value: a variable or
            // computed expression bound here prints differently, so the ServiceName requirement is
            // skipped for it.
            if ( "False" . Equals ( DisableAllServices . Expression . ToString ( ) ) )
            {
                if ( ServiceName == null || string.IsNullOrEmpty ( ServiceName . Expression . ToString ( ) ) )
                {
                    metadata . AddValidationError ( new ValidationError ( "Please select a service name" ) );
                }
            }
        }

        //Execute() es invocado por un motor de flujo de trabajo cuando la actividad se programa para la ejecución, 
        //por ejemplo, por el BookmarkResumptionHelper cuando se transfiere el control hacia una actividad.
        protected override void Execute ( NativeActivityContext context )
        {
            var arguments = new List<ScriptArgument>();
            // Clearing here stops entries held from an earlier run of this same instance from
            // reaching this run.
            m_dicRunParameters . Clear ( );

            arguments . Add ( new ScriptArgument ( "VMName" ,VMName_ItemProp ,typeof(string) ,VMName . Get ( context ) ,VMName . Direction . ToString ( ) ,true ) );
            AddLinkedOjbect ( "VMName",VMName_Item . Get ( context ) );
            // Every input entry ends with true and Result ends with false; the flag and
            // ServiceName use the constructor without an ItemProp string because they have no
            // _Item companion.
            arguments . Add ( new ScriptArgument ( "DisableAllServices" ,typeof(bool) ,(object)DisableAllServices . Get ( context ) ,DisableAllServices . Direction . ToString ( ) ,true ) );
            arguments . Add ( new ScriptArgument ( "ServiceName" ,typeof(string) ,(object)ServiceName . Get ( context ) ,ServiceName . Direction . ToString ( ) ,true ) );
            arguments . Add ( new ScriptArgument ( "Result" ,typeof(int) ,context ,Result ,false ) );

            ExecuteDebug ( arguments );
        }
    }
}
