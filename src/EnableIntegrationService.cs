/*
 * Defines the enabling counterpart of DisableIntegrationService, with the same four inputs, the
 * same design-time rule and the same hand-off to ExecuteDebug. The VM name is always checked by
 * ValidateRequiredString. ServiceName must be filled only while EnableAllServices is left as an
 * expression that prints False. At run time the values are packed into a ScriptArgument list in a
 * fixed order: VMName, EnableAllServices, ServiceName, then Result.
 */
using System.Collections.Generic;
using System.Activities;
using System.Windows;
using System.Activities.Validation;

namespace PolicyExecutor
{
    public sealed class EnableIntegrationService : ScriptActivity
    {
        public InArgument<string> VMName{get;set;}
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }

        public InArgument<bool> EnableAllServices { get; set; }
        public InArgument<string> ServiceName { get; set; }

        public EnableIntegrationService ( )
        {
            DisplayName = GVCommon . Activity_ResourceText . EnableIntegrationService_DisplayName;
            // A bool assigned here becomes a literal expression, and its text is what
            // CacheMetadata tests; with false the service check applies.
            EnableAllServices = false;
        }

        protected override void CacheMetadata ( NativeActivityMetadata metadata )
        {
            base . CacheMetadata ( metadata );
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . EnableIntegrationService_IP_VMName_Label,VMName_DisplayArg );

            // Only the literal text counts: if EnableAllServices is bound to a variable, no
            // ServiceName error is raised even if that variable is false at run time.
            if ( "False" . Equals ( EnableAllServices . Expression . ToString ( ) ) )
            {
                if ( ServiceName == null || string.IsNullOrEmpty ( ServiceName . Expression . ToString ( ) ) )
                {
                    // Unlike the disable activity, the error text comes from the resource table
                    // instead of a fixed English string.
                    metadata . AddValidationError ( new ValidationError ( GVCommon . ResourceText . Activities_Cache_EnableIntegrationServices ) );
                }
            }
        }

        //Execute() es invocado por un motor de flujo de trabajo cuando la actividad se programa para la ejecución, 
        //por ejemplo, por el BookmarkResumptionHelper cuando se transfiere el control hacia una actividad.
        protected override void Execute ( NativeActivityContext context )
        {
            var arguments = new List<ScriptArgument>();
            m_dicRunParameters . Clear ( );

            arguments . Add ( new ScriptArgument ( "VMName" ,VMName_ItemProp ,typeof(string) ,VMName . Get ( context ) ,VMName . Direction . ToString ( ) ,true ) );
            // The object bound to VMName_Item is registered under the same key as its
            // ScriptArgument entry, "VMName".
            AddLinkedOjbect ( "VMName",VMName_Item . Get ( context ) );
            arguments . Add ( new ScriptArgument ( "EnableAllServices" ,typeof(bool) ,(object)EnableAllServices . Get ( context ) ,EnableAllServices . Direction . ToString ( ) ,true ) );
            arguments . Add ( new ScriptArgument ( "ServiceName" ,typeof(string) ,(object)ServiceName . Get ( context ) ,ServiceName . Direction . ToString ( ) ,true ) );
            // Result comes last and carries false, the flag that separates outputs from the inputs
            // above.
            arguments . Add ( new ScriptArgument ( "Result" ,typeof(int) ,context ,Result ,false ) );

            ExecuteDebug ( arguments );
        }
    }
}
