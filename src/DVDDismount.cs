/*
 * Builds a workflow activity that dismounts DVD drives from a named virtual machine. CacheMetadata
 * runs at validation time and checks the designer text of the fields: the VM name as a required
 * string and the two controller fields as optional numbers. It also requires at least one
 * controller field unless DismountAll is set. Execute clears m_dicRunParameters and adds one
 * ScriptArgument per input, registering each input's _Item value with AddLinkedOjbect under the
 * same name. It then appends an int Result entry and passes the list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Presentation;
using System.Activities.Validation;

namespace PolicyExecutor
{
    /// <summary>
    /// This class was designed to dismount a DVD drive from a VirtualMachine
    /// </summary>
    public sealed class DVDDismount : ScriptActivity
    {
        /// <summary>
        /// Name of VirtualMachine.
        /// </summary>
        public InArgument<string> VMName { get; set; }
        /// <summary>
        /// Each input comes in four parts: the typed argument, its _DisplayArg text that the
        /// validation checks read, an _Item object handed to AddLinkedOjbect, and an _ItemProp
        /// string passed into the ScriptArgument alongside the value.
        /// </summary>
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }

        /// <summary>
        /// Controller in which the DVD drive is connected
        /// </summary>
        public InArgument<Double?> ControllerNumber { get; set; }
        public string ControllerNumber_DisplayArg { get; set; }
        public InArgument<object> ControllerNumber_Item { get; set; }
        public string ControllerNumber_ItemProp { get; set; }

        /// <summary>
        /// Location in the Controller in which the DVD drive is connected
        /// </summary>
        public InArgument<Double?> ControllerLocation { get; set; }
        public string ControllerLocation_DisplayArg { get; set; }
        public InArgument<object> ControllerLocation_Item { get; set; }
        public string ControllerLocation_ItemProp { get; set; }


        /// <summary>
        /// Has no summary; CacheMetadata reads it to decide whether a controller number or location
        /// has to be filled.
        /// </summary>
        public InArgument<Boolean> DismountAll { get; set; }
        public string DismountAll_DisplayArg { get; set; }
        public InArgument<object> DismountAll_Item { get; set; }
        public string DismountAll_ItemProp { get; set; }


        

        public DVDDismount() :base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.DVDDismount_DisplayName;
            // Starts as a constant false, so a newly placed activity needs a controller number or
            // location until this is changed.
            this.DismountAll = false;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(   metadata, Activity_ResourceText.DVDDismount_IP_VMName_Label, VMName_DisplayArg);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.DVDDismount_IP_ControllerNumber_Label, ControllerNumber_DisplayArg, ControllerNumber);
            ValidateNotRequiredNumber(metadata, Activity_ResourceText.DVDDismount_IP_ControllerLocation_Label, ControllerLocation_DisplayArg, ControllerLocation);

            // The check reads the argument's expression text, not its runtime value: only text
            // equal to "False", as a constant false gives, together with both controller display
            // texts null or empty, raises the error. For example, DismountAll false with
            // ControllerNumber_DisplayArg "1" passes, and any expression whose text is not "False"
            // skips the error.
            if (DismountAll != null && "False".Equals(DismountAll.Expression.ToString()) 
                && string.IsNullOrEmpty(ControllerLocation_DisplayArg)
                && string.IsNullOrEmpty(ControllerNumber_DisplayArg)) // controllerLocation and controllerNumber
            {
                metadata.AddValidationError(new ValidationError("Please enter one or both of the following fields: Controller Location, Controller Number"));
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            scriptArguments.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("ControllerNumber", ControllerNumber_ItemProp, typeof(Double?), ControllerNumber.Get(context), ControllerNumber.Direction.ToString(), true));
            AddLinkedOjbect("ControllerNumber", ControllerNumber_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("ControllerLocation", ControllerLocation_ItemProp, typeof(Double?), ControllerLocation.Get(context), ControllerLocation.Direction.ToString(), true));
            AddLinkedOjbect("ControllerLocation", ControllerLocation_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("DismountAll", DismountAll_ItemProp, typeof(Boolean), DismountAll.Get(context), DismountAll.Direction.ToString(), true));
            AddLinkedOjbect("DismountAll", DismountAll_Item.Get(context));

            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(scriptArguments);
        }
    }
}
