/*
 * Workflow activity that passes a VM name, a controller type and an optional controller number and
 * location to the inherited ExecuteDebug, together with three outputs. Each of the four inputs
 * follows one pattern in Execute. Its bound value and item property go into a ScriptArgument, and
 * its _Item value is registered through AddLinkedOjbect under the same name. CacheMetadata checks
 * the VM name and both numbers but not ControllerType.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Gets information about virtual machine hard disks."
    public sealed class GetHardDiskInformation : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }
        /// <summary>
        /// ControllerType is passed with its item property, and a linked object is registered for
        /// it, like the other three inputs.
        /// </summary>
        public InArgument<string> ControllerType { get; set; }
        public string ControllerType_DisplayArg { get; set; }
        public InArgument<object> ControllerType_Item { get; set; }
        public string ControllerType_ItemProp { get; set; }
        /// <summary>
        /// The type is a nullable double, so the number can stay empty; CacheMetadata checks it
        /// with ValidateNotRequiredNumber rather than a required check.
        /// </summary>
        public InArgument<double?> ControllerNumber { get; set; }
        public string ControllerNumber_DisplayArg { get; set; }
        public InArgument<object> ControllerNumber_Item { get; set; }
        public string ControllerNumber_ItemProp { get; set; }
        public InArgument<double?> ControllerLocation { get; set; }
        public string ControllerLocation_DisplayArg { get; set; }
        public InArgument<object> ControllerLocation_Item { get; set; }
        public string ControllerLocation_ItemProp { get; set; }
        public OutArgument<IEnumerable<object>> VMHDD { get; set; }
        public OutArgument<int> VMHDDROWCOUNT { get; set; }

        public GetHardDiskInformation()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetHardDiskInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetHardDiskInformation_IP_VMName_Label, VMName_DisplayArg);
            // The numeric checks receive the InArgument itself along with its display text, while
            // the string check above receives only the display text; the location is checked
            // before the number.
            ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.GetHardDiskInformation_IP_ControllerLocation_Label, ControllerLocation_DisplayArg, ControllerLocation);
            ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.GetHardDiskInformation_IP_ControllerNumber_Label, ControllerNumber_DisplayArg, ControllerNumber);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // Clearing before the inputs are read keeps the dictionary empty at the start of every
            // run of this instance.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(String), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            listScriptArgument.Add(new ScriptArgument("ControllerType", ControllerType_ItemProp, typeof(String), ControllerType.Get(context), ControllerType.Direction.ToString(), true));
            AddLinkedOjbect("ControllerType", ControllerType_Item.Get(context));
            // The declared type is typeof(double?) to match the property, so an unset number
            // reaches the script argument as null rather than zero.
            listScriptArgument.Add(new ScriptArgument("ControllerNumber", ControllerNumber_ItemProp, typeof(double?), ControllerNumber.Get(context), ControllerNumber.Direction.ToString(), true));
            AddLinkedOjbect("ControllerNumber", ControllerNumber_Item.Get(context));
            listScriptArgument.Add(new ScriptArgument("ControllerLocation", ControllerLocation_ItemProp, typeof(double?), ControllerLocation.Get(context), ControllerLocation.Direction.ToString(), true));
            AddLinkedOjbect("ControllerLocation", ControllerLocation_Item.Get(context));
            // Outputs are built from the context and the target OutArgument instead of a value,
            // and end with false where the inputs end with true.
            listScriptArgument.Add(new ScriptArgument("VMHDD", typeof(IEnumerable<object>), context, VMHDD, false));
            listScriptArgument.Add(new ScriptArgument("VMHDDROWCOUNT", typeof(int), context, VMHDDROWCOUNT, false));
            // Result is inherited rather than declared here, and it is added after the activity's
            // own outputs.
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // ExecuteDebug receives the list in the order it was built: VMName, ControllerType,
            // ControllerNumber, ControllerLocation, VMHDD, VMHDDROWCOUNT, then Result.
            ExecuteDebug(listScriptArgument);
        }
    }
}
