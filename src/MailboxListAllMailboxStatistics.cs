/*
 * Runs a script as a workflow activity. It takes an Office 365 admin username and password, packs
 * them with five output bindings into a list of ScriptArgument entries, and passes that list to
 * the inherited Execute64bit runner. CacheMetadata only checks that both credential fields have
 * display text. Execute reads each input from the context, records each input's linked object and
 * hands over the output arguments unread, so the runner fills them.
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
    public sealed class MailboxListAllMailboxStatistics: ScriptActivity
    {
		#region "Properties"

 /// <summary>
 /// Each input is a group of four members: the value argument, a _DisplayArg string that validation
 /// reads, an _Item object passed to AddLinkedOjbect, and an _ItemProp string passed to the
 /// ScriptArgument constructor ahead of the type.
 /// </summary>
 public InArgument<string> SOffice365AdminUsername { get; set;}
public string SOffice365AdminUsername_DisplayArg { get; set; }
public InArgument<object> SOffice365AdminUsername_Item { get; set; }
public string SOffice365AdminUsername_ItemProp { get; set;}
 public InArgument<Password> SOffice365AdminPassword { get; set;}
public string SOffice365AdminPassword_DisplayArg { get; set; }
public InArgument<object> SOffice365AdminPassword_Item { get; set; }
public string SOffice365AdminPassword_ItemProp { get; set;}
 public OutArgument<IEnumerable<object>> MailboxStats { get; set;}
 public OutArgument<int> MailboxStatsRowCount { get; set;}
 public OutArgument<string> ResultString { get; set;}
 public OutArgument<string> OutPut_64 { get; set;}
 public OutArgument<IEnumerable<object>> Results_x64 { get; set;}

		#endregion

        public MailboxListAllMailboxStatistics()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.MailboxListAllMailboxStatistics_DisplayName;
		}

         #region "CacheMetadata"


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

ValidateRequiredString(metadata,ValnoLix.Activity_ResourceText.MailboxListAllMailboxStatistics_IP_SOffice365AdminUsername_Label,SOffice365AdminUsername_DisplayArg);
ValidateRequiredString(metadata,ValnoLix.Activity_ResourceText.MailboxListAllMailboxStatistics_IP_SOffice365AdminPassword_Label,SOffice365AdminPassword_DisplayArg);
        }


        #endregion

       
       #region "Execute"

	    protected override void Execute(NativeActivityContext context)
	    {
		    List<ScriptArgument> parameters = new List<ScriptArgument>();

		    // This inherited dictionary is cleared before the first AddLinkedOjbect call, so
		    // nothing a previous execution left in it carries into this run.
		    m_dicRunParameters.Clear();
			
			parameters.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
		    AddLinkedOjbect("SOffice365AdminUsername",this.SOffice365AdminUsername_Item.Get(context));
			// The Password value is cast to string and passed through EncryptUtil.Decrypt before
			// it enters the list. This entry also takes an extra false flag that the username
			// entry does not.
			parameters.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true,false));
		    AddLinkedOjbect("SOffice365AdminPassword",this.SOffice365AdminPassword_Item.Get(context));
			parameters.Add(new ScriptArgument("MailboxStats", typeof(IEnumerable<object>), context, this.MailboxStats, false));
			parameters.Add(new ScriptArgument("MailboxStatsRowCount", typeof(int), context, this.MailboxStatsRowCount, false));
			parameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
			parameters.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
			parameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));

			parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

			// The runspace type rtNone and the Xml output type are fixed for this activity.
			Execute64bit(parameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
	    }

       #endregion
    }
}
