/*
 * Runs a script as a workflow activity that takes admin credentials and a group name and exposes a
 * string output named Conditional alongside text and collection outputs. CacheMetadata requires
 * display text for all three inputs. Execute turns each input into a ScriptArgument carrying its
 * _ItemProp and direction, and records the matching _Item through AddLinkedOjbect. It then appends
 * output bindings and the inherited Result and hands the list to Execute64bit.
 */
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using log4net;
using PolicyExecutor;
using System.ComponentModel;
using ValnoLix;
using System.Management.Automation;
using System.Collections;
using System.DirectoryServices;
using System.Runtime;
using System.Xml;
using System.Resources;
using System.IO.Compression;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupExists: ScriptActivity
    {
		#region "Properties"

 public InArgument<string> SOffice365AdminUsername { get; set;}
public string SOffice365AdminUsername_DisplayArg { get; set; }
public InArgument<object> SOffice365AdminUsername_Item { get; set; }
public string SOffice365AdminUsername_ItemProp { get; set;}
 public InArgument<Password> SOffice365AdminPassword { get; set;}
public string SOffice365AdminPassword_DisplayArg { get; set; }
public InArgument<object> SOffice365AdminPassword_Item { get; set; }
public string SOffice365AdminPassword_ItemProp { get; set;}
 /// <summary>
 /// GroupName follows the same four-member pattern as the credentials, so it gets its own required
 /// check and its own linked-object entry.
 /// </summary>
 public InArgument<string> GroupName { get; set;}
public string GroupName_DisplayArg { get; set; }
public InArgument<object> GroupName_Item { get; set; }
public string GroupName_ItemProp { get; set;}
 /// <summary>
 /// Conditional is a string output, not a bool. Execute declares it as typeof(string), so whatever
 /// the runner writes arrives as text.
 /// </summary>
 public OutArgument<string> Conditional { get; set;}
 public OutArgument<string> OutPut_64 { get; set;}
 public OutArgument<string> ResultString { get; set;}
 public OutArgument<IEnumerable<object>> Results_x64 { get; set;}

		#endregion

        public Office365DistributionGroupExists()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.Office365DistributionGroupExists_DisplayName;
		}

         #region "CacheMetadata"


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

ValidateRequiredString(metadata,ValnoLix.Activity_ResourceText.Office365DistributionGroupExists_IP_SOffice365AdminUsername_Label,SOffice365AdminUsername_DisplayArg);
ValidateRequiredString(metadata,ValnoLix.Activity_ResourceText.Office365DistributionGroupExists_IP_SOffice365AdminPassword_Label,SOffice365AdminPassword_DisplayArg);
// Any of the three inputs left without display text adds its own validation error. For example,
// with the credentials filled but GroupName empty, exactly one error is reported.
ValidateRequiredString(metadata,ValnoLix.Activity_ResourceText.Office365DistributionGroupExists_IP_GroupName_Label,GroupName_DisplayArg);
        }


        #endregion

       
       #region "Execute"

	    protected override void Execute(NativeActivityContext context)
	    {
		    List<ScriptArgument> parameters = new List<ScriptArgument>();

		    m_dicRunParameters.Clear();
			
			parameters.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
		    AddLinkedOjbect("SOffice365AdminUsername",this.SOffice365AdminUsername_Item.Get(context));
			parameters.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true,false));
		    AddLinkedOjbect("SOffice365AdminPassword",this.SOffice365AdminPassword_Item.Get(context));
			// Each input is added in the same order as its properties are declared, with its
			// linked object recorded right after it.
			parameters.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
		    AddLinkedOjbect("GroupName",this.GroupName_Item.Get(context));
			parameters.Add(new ScriptArgument("Conditional", typeof(string), context, this.Conditional, false));
			parameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
			parameters.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
			parameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));

			// The final false matches every other output entry here, unlike the true passed for
			// inputs.
			parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

			// The call uses the same runspace type and Xml output as the mailbox activities.
			Execute64bit(parameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
	    }

       #endregion
    }
}
