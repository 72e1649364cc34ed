/*
 * Defines a workflow activity that changes a DVD drive on a named virtual machine. The drive is
 * identified by its current controller number and location as ints, with an optional new
 * controller number and location as nullable doubles and an ISO path. CacheMetadata checks the
 * display text of the current controller fields as required numbers, the new ones as optional
 * numbers, and the VM name as a required string; DiskISOPath gets no check. Execute gathers all
 * six inputs into ScriptArgument entries in a fixed order, registers each _Item value with
 * AddLinkedOjbect, appends an int Result entry and hands the list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Presentation;

namespace PolicyExecutor
{
    /// <summary>
    /// This class was designed to Modify a DVD drive of a VirtualMachine
    /// </summary>
    public sealed class DVDModify : ScriptActivity
    {
        /// <summary>
        /// Name of VirtualMachine.
        /// </summary>
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }

        /// <summary>
        /// Controller in which the DVD drive is connected
        /// </summary>
        public InArgument<int> ControllerNumber { get; set; }
        public string ControllerNumber_DisplayArg { get; set; }
        public InArgument<object> ControllerNumber_Item { get; set; }
        public string ControllerNumber_ItemProp { get; set; }

        /// <summary>
        /// Optional target controller, kept as a nullable double so an unset value stays null and
        /// is passed on as typeof(Double?).
        /// </summary>
        public InArgument<Double?> NewControllerNumber { get; set; }
        public string NewControllerNumber_DisplayArg { get; set; }
        public InArgument<object> NewControllerNumber_Item { get; set; }
        public string NewControllerNumber_ItemProp { get; set; }

        /// <summary>
        /// Location in the Controller in which the DVD drive is connected
        /// </summary>
        public InArgument<int> ControllerLocation { get; set; }
        public string ControllerLocation_DisplayArg { get; set; }
        public InArgument<object> ControllerLocation_Item { get; set; }
        public string ControllerLocation_ItemProp { get; set; }

        public InArgument<Double?> NewControllerLocation { get; set; }
        public string NewControllerLocation_DisplayArg { get; set; }
        public InArgument<object> NewControllerLocation_Item { get; set; }
        public string NewControllerLocation_ItemProp { get; set; }

        /// <summary>
        /// The only input with no check in CacheMetadata, so an empty or unset path is read and
        /// passed on as it is.
        /// </summary>
        public InArgument<string> DiskISOPath { get; set; }
        public string DiskISOPath_DisplayArg { get; set; }
        public InArgument<object> DiskISOPath_Item { get; set; }
        public string DiskISOPath_ItemProp { get; set; }


        public DVDModify() :base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.DVDModify_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The two required-number calls pass only the display text, while the optional-number
            // calls below also pass the argument itself.
            ValidateRequiredNumber(metadata, Activity_ResourceText.DVDModify_IP_ControllerNumber_Label, ControllerNumber_DisplayArg);
            ValidateRequiredNumber(metadata, Activity_ResourceText.DVDModify_IP_ControllerLocation_Label, ControllerLocation_DisplayArg);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.DVDModify_IP_NewControllerNumber_Label, NewControllerNumber_DisplayArg, NewControllerNumber);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.DVDModify_IP_NewControllerLocation_Label, NewControllerLocation_DisplayArg, NewControllerLocation);

            ValidateRequiredString(metadata, Activity_ResourceText.DVDModify_IP_VMName_Label, VMName_DisplayArg);
            

            

            

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            // Emptied before any argument is added, so nothing left from an earlier Execute on
            // this instance stays in it.
            m_dicRunParameters.Clear();

            scriptArguments.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));

            // The declared type passed here is int to match the argument; the new controller and
            // location entries use Double? instead.
            scriptArguments.Add(new ScriptArgument("ControllerNumber", ControllerNumber_ItemProp, typeof(int), ControllerNumber.Get(context), ControllerNumber.Direction.ToString(), true));
            AddLinkedOjbect("ControllerNumber", ControllerNumber_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("NewControllerNumber", NewControllerNumber_ItemProp, typeof(Double?), NewControllerNumber.Get(context), NewControllerNumber.Direction.ToString(), true));
            AddLinkedOjbect("NewControllerNumber", NewControllerNumber_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("ControllerLocation", ControllerLocation_ItemProp, typeof(int), ControllerLocation.Get(context), ControllerLocation.Direction.ToString(), true));
            AddLinkedOjbect("ControllerLocation", ControllerLocation_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("NewControllerLocation", NewControllerLocation_ItemProp, typeof(Double?), NewControllerLocation.Get(context), NewControllerLocation.Direction.ToString(), true));
            AddLinkedOjbect("NewControllerLocation", NewControllerLocation_Item.Get(context));
            
            scriptArguments.Add(new ScriptArgument("DiskISOPath", DiskISOPath_ItemProp, typeof(string), DiskISOPath.Get(context), DiskISOPath.Direction.ToString(), true));
            AddLinkedOjbect("DiskISOPath", DiskISOPath_Item.Get(context));


            // Result is added last, and it is the only entry built from the context and an output
            // argument; every other entry comes from an input.
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(scriptArguments);
        }
    }
}
