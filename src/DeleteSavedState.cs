using System.Collections.Generic;
using System.Activities;
using System.Windows;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that runs a script deleting a virtual machine's saved state; its only
    /// output is the integer Result.
    /// </summary>
    public sealed class DeleteSavedState : ScriptActivity
    {
        public InArgument<string> VMName{get;set;}
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }

        public DeleteSavedState ( )
        {
            DisplayName = GVCommon . Activity_ResourceText . DeleteSavedState_DisplayName;
        }

        protected override void CacheMetadata ( NativeActivityMetadata metadata )
        {
            base . CacheMetadata ( metadata );
            // The VM name is required in the designer, checked on its display string.
            ValidateRequiredString ( metadata,GVCommon . Activity_ResourceText . DeleteSavedState_IP_VMName_Label,VMName_DisplayArg );
        }

        //Execute() es invocado por un motor de flujo de trabajo cuando la actividad se programa para la ejecución, 
        //por ejemplo, por el BookmarkResumptionHelper cuando se transfiere el control hacia una actividad.
        protected override void Execute ( NativeActivityContext context )
        {
            var arguments = new List<ScriptArgument>();
            // Cleared before use so parameters from a previous run on this instance are not
            // carried over.
            m_dicRunParameters . Clear ( );

            arguments . Add ( new ScriptArgument ( "VMName" ,VMName_ItemProp ,typeof(string) ,VMName . Get ( context ) ,VMName . Direction . ToString ( ) ,true ) );
            // Records the item the VM name was taken from, keyed by the argument name.
            AddLinkedOjbect ( "VMName",VMName_Item . Get ( context ) );
            arguments . Add ( new ScriptArgument ( "Result" ,typeof(int) ,context ,Result ,false ) );

            // Runs through ExecuteDebug and not the 64-bit XML path, so none of the string or XML
            // outputs are produced.
            ExecuteDebug ( arguments );
        }
    }
}
