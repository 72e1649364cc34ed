/*
 * Runs a script as a workflow activity that sets CPU options for a named VM. It has one required
 * name, two string flags and a mix of numeric and string settings, all of them optional.
 * CacheMetadata requires the VM name and rejects a configuration where every setting is blank.
 * Execute puts every input, set or not, into one ScriptArgument list with the inherited Result
 * last. It then calls ExecuteDebug rather than Execute64bit, so no runspace or output type is
 * passed.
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
    public sealed class SetVMCPUSettings: ScriptActivity
    {
		#region "Properties"

 public InArgument<string> VMName { get; set;}
public string VMName_DisplayArg { get; set; }
public InArgument<object> VMName_Item { get; set; }
public string VMName_ItemProp { get; set;}
 /// <summary>
 /// These two flags have no _DisplayArg, _Item or _ItemProp companions. Validation tests them for
 /// null, and Execute uses the shorter ScriptArgument constructor without an item property and adds
 /// no linked object for them.
 /// </summary>
 public InArgument<string> CompatibilityForMigrationEnabled { get; set;}
 public InArgument<string> CompatibilityForOlderOperatingSystemsEnabled { get; set;}
 /// <summary>
 /// Numeric settings are typed double?, so an unset value reaches the runner as null instead of
 /// zero.
 /// </summary>
 public InArgument<double?> CPUCount { get; set;}
public string CPUCount_DisplayArg { get; set; }
public InArgument<object> CPUCount_Item { get; set; }
public string CPUCount_ItemProp { get; set;}
 public InArgument<double?> CPUMaximum { get; set;}
public string CPUMaximum_DisplayArg { get; set; }
public InArgument<object> CPUMaximum_Item { get; set; }
public string CPUMaximum_ItemProp { get; set;}
 public InArgument<double?> MaximumCountPerNumaNode { get; set;}
public string MaximumCountPerNumaNode_DisplayArg { get; set; }
public InArgument<object> MaximumCountPerNumaNode_Item { get; set; }
public string MaximumCountPerNumaNode_ItemProp { get; set;}
 public InArgument<double?> MaximumCountPerNumaSocket { get; set;}
public string MaximumCountPerNumaSocket_DisplayArg { get; set; }
public InArgument<object> MaximumCountPerNumaSocket_Item { get; set; }
public string MaximumCountPerNumaSocket_ItemProp { get; set;}
 public InArgument<double?> RelativeWeight { get; set;}
public string RelativeWeight_DisplayArg { get; set; }
public InArgument<object> RelativeWeight_Item { get; set; }
public string RelativeWeight_ItemProp { get; set;}
 public InArgument<double?> Reserve { get; set;}
public string Reserve_DisplayArg { get; set; }
public InArgument<object> Reserve_Item { get; set; }
public string Reserve_ItemProp { get; set;}
 public InArgument<string> ResourcePoolName { get; set;}
public string ResourcePoolName_DisplayArg { get; set; }
public InArgument<object> ResourcePoolName_Item { get; set; }
public string ResourcePoolName_ItemProp { get; set;}

		#endregion

        public SetVMCPUSettings()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.SetVMCPUSettings_DisplayName;
		}

         #region "CacheMetadata"


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

// The label here is the literal text "VM Name" rather than a resource entry.
ValidateRequiredString(metadata,"VM Name",VMName_DisplayArg);
// One error is added only when all nine settings are blank: both flags null and the seven
// _DisplayArg strings empty. For example, setting only RelativeWeight makes its _DisplayArg
// non-empty, the whole condition becomes false, and no error is added.
if(CompatibilityForMigrationEnabled==null && CompatibilityForOlderOperatingSystemsEnabled==null && string.IsNullOrEmpty(CPUCount_DisplayArg) && string.IsNullOrEmpty(CPUMaximum_DisplayArg) && string.IsNullOrEmpty(MaximumCountPerNumaNode_DisplayArg) && string.IsNullOrEmpty(MaximumCountPerNumaSocket_DisplayArg) && string.IsNullOrEmpty(RelativeWeight_DisplayArg) && string.IsNullOrEmpty(Reserve_DisplayArg) && string.IsNullOrEmpty(ResourcePoolName_DisplayArg)){
metadata.AddValidationError(new ValidationError(ValnoLix.ResourceText.Activities_SetVHDProperties_EnterAtLeastOneField));
}
        }


        #endregion

       
       #region "Execute"

	    protected override void Execute(NativeActivityContext context)
	    {
		    List<ScriptArgument> parameters = new List<ScriptArgument>();

		    m_dicRunParameters.Clear();
			
			parameters.Add(new ScriptArgument("VMName", this.VMName_ItemProp, typeof(string), this.VMName.Get(context), this.VMName.Direction.ToString(), true));
		    AddLinkedOjbect("VMName",this.VMName_Item.Get(context));
			// The flag is passed as a plain string value with its direction, without an item
			// property.
			parameters.Add(new ScriptArgument("CompatibilityForMigrationEnabled", typeof(string), this.CompatibilityForMigrationEnabled.Get(context), this.CompatibilityForMigrationEnabled.Direction.ToString(), true));
			parameters.Add(new ScriptArgument("CompatibilityForOlderOperatingSystemsEnabled", typeof(string), this.CompatibilityForOlderOperatingSystemsEnabled.Get(context), this.CompatibilityForOlderOperatingSystemsEnabled.Direction.ToString(), true));
			// Each numeric entry is declared as typeof(double?) to match its InArgument.
			parameters.Add(new ScriptArgument("CPUCount", this.CPUCount_ItemProp, typeof(double?), this.CPUCount.Get(context), this.CPUCount.Direction.ToString(), true));
		    AddLinkedOjbect("CPUCount",this.CPUCount_Item.Get(context));
			parameters.Add(new ScriptArgument("CPUMaximum", this.CPUMaximum_ItemProp, typeof(double?), this.CPUMaximum.Get(context), this.CPUMaximum.Direction.ToString(), true));
		    AddLinkedOjbect("CPUMaximum",this.CPUMaximum_Item.Get(context));
			parameters.Add(new ScriptArgument("MaximumCountPerNumaNode", this.MaximumCountPerNumaNode_ItemProp, typeof(double?), this.MaximumCountPerNumaNode.Get(context), this.MaximumCountPerNumaNode.Direction.ToString(), true));
		    AddLinkedOjbect("MaximumCountPerNumaNode",this.MaximumCountPerNumaNode_Item.Get(context));
			parameters.Add(new ScriptArgument("MaximumCountPerNumaSocket", this.MaximumCountPerNumaSocket_ItemProp, typeof(double?), this.MaximumCountPerNumaSocket.Get(context), this.MaximumCountPerNumaSocket.Direction.ToString(), true));
		    AddLinkedOjbect("MaximumCountPerNumaSocket",this.MaximumCountPerNumaSocket_Item.Get(context));
			parameters.Add(new ScriptArgument("RelativeWeight", this.RelativeWeight_ItemProp, typeof(double?), this.RelativeWeight.Get(context), this.RelativeWeight.Direction.ToString(), true));
		    AddLinkedOjbect("RelativeWeight",this.RelativeWeight_Item.Get(context));
			parameters.Add(new ScriptArgument("Reserve", this.Reserve_ItemProp, typeof(double?), this.Reserve.Get(context), this.Reserve.Direction.ToString(), true));
		    AddLinkedOjbect("Reserve",this.Reserve_Item.Get(context));
			parameters.Add(new ScriptArgument("ResourcePoolName", this.ResourcePoolName_ItemProp, typeof(string), this.ResourcePoolName.Get(context), this.ResourcePoolName.Direction.ToString(), true));
		    AddLinkedOjbect("ResourcePoolName",this.ResourcePoolName_Item.Get(context));

			// There are no activity-specific outputs, so Result is the only binding the runner
			// writes.
			parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

			ExecuteDebug(parameters);
	    }

       #endregion
    }
}
