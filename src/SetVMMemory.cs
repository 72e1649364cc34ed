/*
 * Runs a script as a workflow activity that sets minimum and/or maximum memory for a named VM. It
 * requires the VM name and at least one of the two memory values. Only the memory values that are
 * filled in go through a number check. Execute passes all three inputs, with their linked objects
 * and the inherited Result, to ExecuteDebug.
 */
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
    public sealed class SetVMMemory: ScriptActivity
    {
		#region "Properties"

 public InArgument<string> VMName { get; set;}
public string VMName_DisplayArg { get; set; }
public InArgument<object> VMName_Item { get; set; }
public string VMName_ItemProp { get; set;}
 public InArgument<double?> MinMemory { get; set;}
public string MinMemory_DisplayArg { get; set; }
public InArgument<object> MinMemory_Item { get; set; }
public string MinMemory_ItemProp { get; set;}
 public InArgument<double?> MaxMemory { get; set;}
public string MaxMemory_DisplayArg { get; set; }
public InArgument<object> MaxMemory_Item { get; set; }
public string MaxMemory_ItemProp { get; set;}

		#endregion

        public SetVMMemory()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.SetVMMemory_DisplayName;
		}

         #region "CacheMetadata"


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

ValidateRequiredString(metadata,ValnoLix.Activity_ResourceText.SetVMMemory_IP_VMName_Label,VMName_DisplayArg);
// Both fields blank gives a single error. For example, MaxMemory alone set to 4096 passes this
// check.
if(string.IsNullOrEmpty(MaxMemory_DisplayArg) && string.IsNullOrEmpty(MinMemory_DisplayArg)){
metadata.AddValidationError(new ValidationError(ValnoLix.ResourceText.Activities_SetVMMemory_EnterOneOrBothFieldsMaxMin));
}
// The number check runs only for a field that has display text, and it receives the argument
// itself as well as the text. In the 4096 example, MaxMemory is checked and the empty MinMemory is
// skipped.
if(string.IsNullOrEmpty(MaxMemory_DisplayArg)==false){ValidateNotRequiredNumber(metadata,ValnoLix.Activity_ResourceText.SetVMMemory_IP_MaxMemory_Label,MaxMemory_DisplayArg,this.MaxMemory);}
if(string.IsNullOrEmpty(MinMemory_DisplayArg)==false){ValidateNotRequiredNumber(metadata,ValnoLix.Activity_ResourceText.SetVMMemory_IP_MinMemory_Label,MinMemory_DisplayArg,this.MinMemory);}
        }


        #endregion

       
       #region "Execute"

	    protected override void Execute(NativeActivityContext context)
	    {
		    List<ScriptArgument> parameters = new List<ScriptArgument>();

		    m_dicRunParameters.Clear();
			
			parameters.Add(new ScriptArgument("VMName", this.VMName_ItemProp, typeof(string), this.VMName.Get(context), this.VMName.Direction.ToString(), true));
		    AddLinkedOjbect("VMName",this.VMName_Item.Get(context));
			// Min is added before Max, the reverse of the order used in the validation above.
			parameters.Add(new ScriptArgument("MinMemory", this.MinMemory_ItemProp, typeof(double?), this.MinMemory.Get(context), this.MinMemory.Direction.ToString(), true));
		    AddLinkedOjbect("MinMemory",this.MinMemory_Item.Get(context));
			parameters.Add(new ScriptArgument("MaxMemory", this.MaxMemory_ItemProp, typeof(double?), this.MaxMemory.Get(context), this.MaxMemory.Direction.ToString(), true));
		    AddLinkedOjbect("MaxMemory",this.MaxMemory_Item.Get(context));

			parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

			// No runspace type or output format is given on this path.
			ExecuteDebug(parameters);
	    }

       #endregion
    }
}
