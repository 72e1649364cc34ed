/*
 * Runs a script as a workflow activity that sets BIOS options for a named VM: NumLock status,
 * whether to change boot order, and up to four boot devices. The constructor makes the boot-order
 * flag default to false. CacheMetadata requires the VM name, and it requires at least one boot
 * device only when that flag is literally true. Execute passes every input and the inherited
 * Result to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Xml.Serialization;
using log4net;
using PolicyExecutor;
using System.ComponentModel;
using ValnoLix;
using System.Management.Automation;
using System.DirectoryServices;
using System.Runtime;
using System.Resources;
using System.IO.Compression;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace PolicyExecutor
{
    public sealed class VMSetBIOSOption: ScriptActivity
    {
		#region "Properties"

 public InArgument<string> VMName { get; set;}
public string VMName_DisplayArg { get; set; }
public InArgument<object> VMName_Item { get; set; }
public string VMName_ItemProp { get; set;}
/// <summary>
/// RequiredArgument makes the workflow runtime report a validation error when NumLockStatus is not
/// bound, separately from the checks in CacheMetadata.
/// </summary>
[RequiredArgument]
 public InArgument<string> NumLockStatus { get; set;}
 public InArgument<bool> ChangeBootDeviceOrder { get; set;}
 public InArgument<string> BootDevice1 { get; set;}
public string BootDevice1_DisplayArg { get; set; }
public InArgument<object> BootDevice1_Item { get; set; }
public string BootDevice1_ItemProp { get; set;}
 public InArgument<string> BootDevice2 { get; set;}
public string BootDevice2_DisplayArg { get; set; }
public InArgument<object> BootDevice2_Item { get; set; }
public string BootDevice2_ItemProp { get; set;}
 public InArgument<string> BootDevice3 { get; set;}
public string BootDevice3_DisplayArg { get; set; }
public InArgument<object> BootDevice3_Item { get; set; }
public string BootDevice3_ItemProp { get; set;}
 public InArgument<string> BootDevice4 { get; set;}
public string BootDevice4_DisplayArg { get; set; }
public InArgument<object> BootDevice4_Item { get; set; }
public string BootDevice4_ItemProp { get; set;}

		#endregion

        public VMSetBIOSOption()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.VMSetBIOSOption_DisplayName;
            // The cast turns the constant false into an InArgument whose expression holds that
            // constant. That keeps the flag non-null, so the check in CacheMetadata and the Get
            // call in Execute have an argument to read.
            this.ChangeBootDeviceOrder=(InArgument<bool>)false;
		}

         #region "CacheMetadata"


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

ValidateRequiredString(metadata,ValnoLix.Activity_ResourceText.VMSetBIOSOption_IP_VMName_Label,VMName_DisplayArg);
// The test compares the expression's text with "True", the text a bool true prints as, and the
// comparison is case-sensitive. A flag bound to an expression whose text differs, even one that
// yields true at run time, does not trigger this check.
if(ChangeBootDeviceOrder != null && "True".Equals(ChangeBootDeviceOrder.Expression.ToString()) && BootDevicesNullOrEmpty()){
metadata.AddValidationError(new ValidationError(ValnoLix.ResourceText.Activities_VMSetBIOSOption_CompleteAtLeastOneBootDeviceField));
}
        }

        /// <summary>
        /// Returns true only when all four boot-device display strings are null or empty. For
        /// example, with only BootDevice3 set it returns false, so no error is added.
        /// </summary>
        private bool BootDevicesNullOrEmpty()
        {
            return string.IsNullOrEmpty(BootDevice1_DisplayArg) && string.IsNullOrEmpty(BootDevice2_DisplayArg) && string.IsNullOrEmpty(BootDevice3_DisplayArg) && string.IsNullOrEmpty(BootDevice4_DisplayArg);
        }


        #endregion

       
       #region "Execute"

	    protected override void Execute(NativeActivityContext context)
	    {
		    List<ScriptArgument> parameters = new List<ScriptArgument>();

		    m_dicRunParameters.Clear();
			
			parameters.Add(new ScriptArgument("VMName", this.VMName_ItemProp, typeof(string), this.VMName.Get(context), this.VMName.Direction.ToString(), true));
		    AddLinkedOjbect("VMName",this.VMName_Item.Get(context));
			parameters.Add(new ScriptArgument("NumLockStatus", typeof(string), this.NumLockStatus.Get(context), this.NumLockStatus.Direction.ToString(), true));
			// The flag is passed as a bool with no item property or linked object, unlike the boot
			// devices after it.
			parameters.Add(new ScriptArgument("ChangeBootDeviceOrder", typeof(bool), this.ChangeBootDeviceOrder.Get(context), this.ChangeBootDeviceOrder.Direction.ToString(), true));
			parameters.Add(new ScriptArgument("BootDevice1", this.BootDevice1_ItemProp, typeof(string), this.BootDevice1.Get(context), this.BootDevice1.Direction.ToString(), true));
		    AddLinkedOjbect("BootDevice1",this.BootDevice1_Item.Get(context));
			parameters.Add(new ScriptArgument("BootDevice2", this.BootDevice2_ItemProp, typeof(string), this.BootDevice2.Get(context), this.BootDevice2.Direction.ToString(), true));
		    AddLinkedOjbect("BootDevice2",this.BootDevice2_Item.Get(context));
			parameters.Add(new ScriptArgument("BootDevice3", this.BootDevice3_ItemProp, typeof(string), this.BootDevice3.Get(context), this.BootDevice3.Direction.ToString(), true));
		    AddLinkedOjbect("BootDevice3",this.BootDevice3_Item.Get(context));
			parameters.Add(new ScriptArgument("BootDevice4", this.BootDevice4_ItemProp, typeof(string), this.BootDevice4.Get(context), this.BootDevice4.Direction.ToString(), true));
		    AddLinkedOjbect("BootDevice4",this.BootDevice4_Item.Get(context));

			parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

			// All four boot devices are passed even when empty, and Result is the only output
			// binding.
			ExecuteDebug(parameters);
	    }

       #endregion
    }
}
