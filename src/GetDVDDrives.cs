/*
 * Retrieves DVD drive details for one virtual machine, optionally narrowed by controller number
 * and location, through the ScriptActivity base. VMName is the only required input; the two
 * controller inputs are Nullable<double> and go through ValidateNotRequiredNumber instead. Execute
 * adds the three inputs with their linked _Item objects, then two outputs, DVDList and Result, and
 * calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity gets the DVD Drives details for specified VM
    /// </summary>
    public sealed class GetDVDDrives : ScriptActivity
    {
        // Define an activity input arguments of type double
        public InArgument<Nullable<double>> ControllerNumber { get; set; }
        public string ControllerNumber_DisplayArg { get; set; }
        public InArgument<object> ControllerNumber_Item { get; set; }
        public string ControllerNumber_ItemProp { get; set; }
        // Define an activity input arguments of type double
        public InArgument<Nullable<double>> ControllerLocation { get; set; }
        public string ControllerLocation_DisplayArg { get; set; }
        public InArgument<object> ControllerLocation_Item { get; set; }
        public string ControllerLocation_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }

        // Define an activity output arguments of type IEnumerable<Object>
        public OutArgument<IEnumerable<Object>> DVDList { get; set; }

        public GetDVDDrives()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetDVDDrives_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Validation follows base caching; unlike the VMName check, the controller checks are
            // given the InArgument itself along with the _DisplayArg.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetDVDDrives_IP_VMName_Label, this.VMName_DisplayArg);

            // Validate not required numeric arguments
            ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.GetDVDDrives_IP_ControllerNumber_Label, this.ControllerNumber_DisplayArg, this.ControllerNumber);
            ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.GetDVDDrives_IP_ControllerLocation_Label, this.ControllerLocation_DisplayArg, this.ControllerLocation);
        }
        protected override void Execute(NativeActivityContext context)
        {
            // A fresh list is built on each Execute, while m_dicRunParameters is an instance field
            // and is cleared next, so nothing left in it by an earlier run of this activity stays.
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // The declared type stays Nullable<double>, so ScriptArgument is told the controller
            // value may be absent rather than a number; the inputs go in the order
            // ControllerNumber, ControllerLocation, VMName.
            lstArgs.Add(new ScriptArgument("ControllerNumber", this.ControllerNumber_ItemProp, typeof(Nullable<double>), this.ControllerNumber.Get(context), Enum.GetName(typeof(ArgumentDirection), this.ControllerNumber.Direction), true));
            AddLinkedOjbect("ControllerNumber", this.ControllerNumber_Item.Get(context));
            lstArgs.Add(new ScriptArgument("ControllerLocation", this.ControllerLocation_ItemProp, typeof(Nullable<double>), this.ControllerLocation.Get(context), Enum.GetName(typeof(ArgumentDirection), this.ControllerLocation.Direction), true));
            AddLinkedOjbect("ControllerLocation", this.ControllerLocation_Item.Get(context));
            lstArgs.Add(new ScriptArgument("VMName", this.VMName_ItemProp, typeof(string), this.VMName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.VMName.Direction), true));
            AddLinkedOjbect("VMName", this.VMName_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("DVDList", typeof(IEnumerable<Object>), context, this.DVDList));
            // Output descriptors are built from the context and the OutArgument itself, not from a
            // value read out of it; DVDList is added before Result.
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // ExecuteDebug receives five entries: three inputs, then two outputs.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
