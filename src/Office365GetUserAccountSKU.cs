/*
 * Reads admin credentials from the workflow and sends them, with bindings for the SKU list, its
 * count and the general script outputs, to Execute64bit as one ScriptArgument list. CacheMetadata
 * checks the two credential DisplayArg strings. Execute clears m_dicRunParameters, adds the inputs
 * and their _Item overrides through AddLinkedOjbect, then adds the outputs, and finally calls
 * Execute64bit. This is the same order used by the other activities here.
 */
#region
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using System.Xml;
#endregion

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed, with only two inputs, so CacheMetadata and Execute each handle just the username and
    /// password.
    /// </summary>
    public sealed class Office365GetUserAccountSKU : ScriptActivity
    {
        #region "Input Properties"
		[Category("1.Input")]
		[DisplayName("SOffice365 Admin username")]
		[Description("The Office365 Admin username.")]
		[RequiredArgument]
		public InArgument<string> SOffice365AdminUsername { get; set; }
		/// <summary>
		/// CacheMetadata validates this design-time string, because no runtime value can be read
		/// while metadata is cached.
		/// </summary>
		public string SOffice365AdminUsername_DisplayArg { get; set; }
		/// <summary>
		/// The override properties use the plain "Input" category instead of "1.Input", so the
		/// designer shows them in a separate group. Unlike the main inputs, they carry no
		/// RequiredArgument and may be left unbound.
		/// </summary>
		[Category("Input")]
		[DisplayName("?1 SOffice365 Admin username")]
		[Description("Specify a linked value to override SOffice365 Admin username.")]
		[DefaultValue(null)]
		public InArgument<dynamic> SOffice365AdminUsername_Item { get; set; }
		/// <summary>
		/// Passed as the second parameter of the username ScriptArgument.
		/// </summary>
		public string SOffice365AdminUsername_ItemProp { get; set; }
		
		[Category("1.Input")]
		[DisplayName("SOffice365 Admin password")]
		[Description("The Office365 Admin user password.")]
		[RequiredArgument]
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		/// <summary>
		/// Checked by the second ValidateRequiredString call under the password label resource.
		/// </summary>
		public string SOffice365AdminPassword_DisplayArg { get; set; }
		[Category("Input")]
		[DisplayName("?1 SOffice365 Admin password")]
		[Description("Specify a linked value to override SOffice365 Admin password.")]
		[DefaultValue(null)]
		public InArgument<dynamic> SOffice365AdminPassword_Item { get; set; }
		public string SOffice365AdminPassword_ItemProp { get; set; }
		        #endregion

        #region "Input Properties Not Used"
        
        #endregion

        #region "Output Properties"
		/// <summary>
		/// Bound in Execute under the literal name "AccountSKU" with
		/// typeof(IEnumerable&lt;dynamic&gt;), the same type as this property's type argument.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("AccountSKU")]
		[Description("The object returned from the operation.")]
		public OutArgument<IEnumerable<dynamic>> AccountSKU { get; set; }

		/// <summary>
		/// Bound with typeof(int), matching OutArgument&lt;int&gt;. Its binding name,
		/// "AccountSKUCount", differs from the "AccountSKU.Count" display name.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("AccountSKU.Count")]
		[Description("Number of objects returned from the operation.")]
		public OutArgument<int> AccountSKUCount { get; set; }


		[Category("2.Output")]
		[DisplayName("Console Output")]
		[Description("PowerShell Console output text.")]
		public OutArgument<string> OutPut_64 { get; set; }


		[Category("2.Output")]
		[DisplayName("Result Output")]
		[Description("PowerShell Result output text.")]
		public OutArgument<string> ResultString { get; set; }

		/// <summary>
		/// Has the same IEnumerable&lt;dynamic&gt; shape as AccountSKU but a separate binding name,
		/// "Results_x64".
		/// </summary>
		[Category("3.Output")]
		[DisplayName("Result Table")]
		[Description("PowerShell Result output values.")]
		public OutArgument<IEnumerable<dynamic>> Results_x64 { get; set; }

        #endregion

        #region "Constructor, Validation, and Execute"
        public Office365GetUserAccountSKU() 
        {
            this.DisplayName = GVCommon.Activity_ResourceText.Office365GetUserAccountSKU_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call comes first, so the two credential checks add to the metadata the base
            // has already registered.
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetUserAccountSKU_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetUserAccountSKU_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            

        }

        protected override void Execute(NativeActivityContext context)
		{
		  List<ScriptArgument> oPSParms = new List<ScriptArgument>();
          // Cleared before anything is added, so each run starts with the dictionary empty.
          m_dicRunParameters.Clear();

          oPSParms.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(),true));
          AddLinkedOjbect("SOffice365AdminUsername",SOffice365AdminUsername_Item.Get(context));
          
          // Only the decrypted password goes into the list, while typeof(Password) is kept as the
          // declared type. This entry is built with six arguments, like the username entry.
          oPSParms.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(),true));
          AddLinkedOjbect("SOffice365AdminPassword",SOffice365AdminPassword_Item.Get(context));
          
		  // From here on, each entry gets the context and its OutArgument instead of a value, so
		  // it can be written after the script returns.
		  oPSParms.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
		  
		  oPSParms.Add(new ScriptArgument("AccountSKU", typeof(IEnumerable<dynamic>), context, AccountSKU, false));
		  
		  oPSParms.Add(new ScriptArgument("AccountSKUCount", typeof(int), context, AccountSKUCount, false));
		  
		  oPSParms.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
		  
		  // Result is inherited from ScriptActivity, since this class does not declare it.
		  oPSParms.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
		  
		  oPSParms.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<dynamic>), context, Results_x64, false));
		  
          // Called once, after all inputs and outputs are in the list, with RunspaceType.rtNone
          // and OutputType.Xml.
          Execute64bit(oPSParms, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
		}
        #endregion
    }
}
