/*
 * Reads admin credentials and a group name from the workflow, packs them with named output
 * bindings into a list of ScriptArgument entries, and passes that list to Execute64bit from the
 * ScriptActivity base. CacheMetadata checks the three required inputs through their DisplayArg
 * strings before any run. Execute clears the shared m_dicRunParameters first, then adds the
 * inputs, then the outputs, and makes its single Execute64bit call last, so every binding is in
 * the list before that call. Each input also has a dynamic _Item override, which Execute hands to
 * AddLinkedOjbect under the same name as its ScriptArgument.
 */
#region
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management.Automation;
using System.Text.RegularExpressions;
using System.Xml;
#endregion

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed, so this activity's behaviour can only be changed here. The numeric prefixes in the
    /// Category strings sort the input group ahead of the two output groups in the designer.
    /// </summary>
    public sealed class Office365GetSecurityGroupMembers : ScriptActivity
    {
        #region "Input Properties"
        		[Category("1.Input")]
		[DisplayName("SOffice365 Admin username")]
		[Description("The Office365 Admin username.")]
		[RequiredArgument]
		public InArgument<string> SOffice365AdminUsername { get; set; }
		/// <summary>
		/// Design-time text for the username binding. CacheMetadata validates this string rather
		/// than the runtime value, because no execution context exists while metadata is cached.
		/// </summary>
		public string SOffice365AdminUsername_DisplayArg { get; set; }
		/// <summary>
		/// Override slot for the admin username; Execute registers it as the linked object of
		/// SOffice365AdminUsername.
		/// </summary>
		[Category("1.Input")]
		[DisplayName("? SOffice365 Admin username")]
		[Description("Specify a  value to override the  SOffice365 Admin username.")]
		[DefaultValue(null)]
		[RequiredArgument]
		public InArgument<dynamic> SOffice365AdminUsername_Item { get; set; }
		/// <summary>
		/// Passed as the second constructor parameter of the username ScriptArgument, between the
		/// name and the declared type.
		/// </summary>
		public string SOffice365AdminUsername_ItemProp { get; set; }
		
		[Category("1.Input")]
		[DisplayName("SOffice365 Admin password")]
		[Description("The Office365 Admin user password.")]
		[RequiredArgument]
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		/// <summary>
		/// Checked by the second ValidateRequiredString call in CacheMetadata, under the password
		/// label resource.
		/// </summary>
		public string SOffice365AdminPassword_DisplayArg { get; set; }
		[Category("1.Input")]
		[DisplayName("? SOffice365 Admin password")]
		[Description("Specify a  value to override the  SOffice365 Admin password.")]
		[DefaultValue(null)]
		[RequiredArgument]
		public InArgument<dynamic> SOffice365AdminPassword_Item { get; set; }
		public string SOffice365AdminPassword_ItemProp { get; set; }
		
		[Category("1.Input")]
		[DisplayName("Group name")]
		[Description("Specifies the group whose members are returned.")]
		[RequiredArgument]
		public InArgument<string> GroupName { get; set; }
		/// <summary>
		/// Checked by the third ValidateRequiredString call, so a blank group name is reported at
		/// validation time rather than at run time.
		/// </summary>
		public string GroupName_DisplayArg { get; set; }
		[Category("1.Input")]
		[DisplayName("? Group name")]
		[Description("Specify a  value to override the  Group name.")]
		[DefaultValue(null)]
		[RequiredArgument]
		public InArgument<dynamic> GroupName_Item { get; set; }
		/// <summary>
		/// Handed to the GroupName ScriptArgument, which is built the same way as the two
		/// credential entries.
		/// </summary>
		public string GroupName_ItemProp { get; set; }
		        #endregion

        #region "Input Properties Not Used"
        
        
        
        #endregion

        #region "Output Properties"
		/// <summary>
		/// Bound in Execute under the literal name "GroupMembers" with
		/// typeof(IEnumerable&lt;dynamic&gt;). That type matches this property's type argument, so
		/// change the two together.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("Group members")]
		[Description("The group members.")]
		public OutArgument<IEnumerable<dynamic>> GroupMembers { get; set; }

		/// <summary>
		/// Bound with typeof(int), which matches OutArgument&lt;int&gt;. The name string "Rowcount"
		/// is a literal, so renaming the property does not rename the binding.
		/// </summary>
		[Category("3.Output")]
		[DisplayName("Rowcount")]
		[Description("The row count.")]
		public OutArgument<int> Rowcount { get; set; }


		[Category("2.Output")]
		[DisplayName("Console Output")]
		[Description("PowerShell Console output text.")]
		public OutArgument<string> OutPut_64 { get; set; }


		[Category("2.Output")]
		[DisplayName("Result Output")]
		[Description("PowerShell Result output text.")]
		public OutArgument<string> ResultString { get; set; }

		/// <summary>
		/// Shares the IEnumerable&lt;dynamic&gt; shape with GroupMembers but is bound under its own
		/// name, "Results_x64".
		/// </summary>
		[Category("3.Output")]
		[DisplayName("Result Table")]
		[Description("PowerShell Result output values.")]
		public OutArgument<IEnumerable<dynamic>> Results_x64 { get; set; }

        #endregion

        #region "Constructor, Validation, and Execute"
        public Office365GetSecurityGroupMembers() 
        {
            // The display name comes from the resource text, so it can be changed without touching
            // this class.
            this.DisplayName = GVCommon.Activity_ResourceText.Office365GetSecurityGroupMembers_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call runs first, so the three checks below add to whatever metadata the
            // base class has already registered.
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetSecurityGroupMembers_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetSecurityGroupMembers_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetSecurityGroupMembers_IP_GroupName_Label, GroupName_DisplayArg);
            

        }

        protected override void Execute(NativeActivityContext context)
		{
		  List<ScriptArgument> oPSParms = new List<ScriptArgument>();
          // Cleared before any argument is gathered, so the dictionary is empty at the start of
          // each execution.
          m_dicRunParameters.Clear();

          // Reads the bound value from this run's context. The direction is passed as the string
          // form of the argument's Direction, not as the enum.
          oPSParms.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(),true));
          AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
          
          // Only the decrypted value goes into the list, while typeof(Password) is kept as the
          // declared type. The password entry also takes an extra trailing false that the username
          // entry does not.
          oPSParms.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(),true,false));
          AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
          
          oPSParms.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), GroupName.Get(context), GroupName.Direction.ToString(),true));
          AddLinkedOjbect("GroupName", GroupName_Item.Get(context));
          
		  // Output bindings begin here. Each gets the context and its OutArgument instead of a
		  // value, because it is written after the script runs, not read before it.
		  oPSParms.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
		  
		  oPSParms.Add(new ScriptArgument("GroupMembers", typeof(IEnumerable<dynamic>), context, GroupMembers, false));
		  
		  oPSParms.Add(new ScriptArgument("Rowcount", typeof(int), context, Rowcount, false));
		  
		  oPSParms.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
		  
		  // Result is not declared in this class, so it is inherited from ScriptActivity. It is
		  // bound like the other outputs, with typeof(int).
		  oPSParms.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
		  
		  oPSParms.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<dynamic>), context, Results_x64, false));
		  
          // Runs only after the list is complete. It passes RunspaceType.rtNone and
          // OutputType.Xml.
          Execute64bit(oPSParms, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
		}
        #endregion
    }
}
