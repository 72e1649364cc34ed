using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that removes UserName from the site at SiteURL, using admin credentials for
    /// the script.
    /// </summary>
    public sealed class RemoveUser : ScriptActivity
    {       
        /// <summary>
        /// Gets or sets the SiteURL
        /// </summary>
        public InArgument<string> SiteURL { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the SiteURL
        /// </summary>
        public string SiteURL_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the SiteURL
        /// </summary>
        public InArgument<Object> SiteURL_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the SiteURL
        /// </summary>
        public string SiteURL_ItemProp { get; set; }
        /// <summary>
        /// Gets or sets the UserName
        /// </summary>
        public InArgument<string> UserName { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the UserName
        /// </summary>
        public string UserName_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the UserName
        /// </summary>
        public InArgument<Object> UserName_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the UserName
        /// </summary>
        public string UserName_ItemProp { get; set; }
        /// <summary>
        /// Gets or sets the AdminName
        /// </summary>
        public InArgument<string> AdminName { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the AdminName
        /// </summary>
        public string AdminName_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the AdminName
        /// </summary>
        public InArgument<Object> AdminName_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the AdminName
        /// </summary>
        public string AdminName_ItemProp { get; set; }
        /// <summary>
        /// Gets or sets the Password
        /// </summary>
        [RequiredArgument]
        public InArgument<Password> Password { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the Password
        /// </summary>
        public string Password_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the Password
        /// </summary>
        public InArgument<Object> Password_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the Password
        /// </summary>
        public string Password_ItemProp { get; set; }
        /// <summary>
        /// Gets or sets the OutPut_64
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        /// <summary>
        /// Gets or sets the ResultString
        /// </summary>
        public OutArgument<string> ResultString { get; set; }
        /// <summary>
        /// Gets or sets the Results_x64
        /// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        /// <summary>
        /// Initializes a new instance of the RemoveUser class.
        /// </summary>
        public RemoveUser()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RemoveUser_DisplayName;
        }
     
        /// <summary>
        /// SiteURL, UserName and AdminName are required through their display arguments, and
        /// Password through RequiredArgument.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveUser_IP_SiteURL_Label, this.SiteURL_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveUser_IP_UserName_Label, this.UserName_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveUser_IP_AdminName_Label, this.AdminName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
				#region Arguments
			   
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
            
                // The shared run parameters are reset so that links from an earlier run do not
                // leak into this one.
                m_dicRunParameters.Clear();
              
                scriptArguments.Add(new ScriptArgument("SiteURL", SiteURL_ItemProp, typeof(System.String), this.SiteURL.Get(context), this.SiteURL.Direction.ToString(), true));
                AddLinkedOjbect("SiteURL", this.SiteURL_Item.Get(context));
                scriptArguments.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof(System.String), this.UserName.Get(context), this.UserName.Direction.ToString(), true));
                AddLinkedOjbect("UserName", this.UserName_Item.Get(context));
                scriptArguments.Add(new ScriptArgument("AdminName", AdminName_ItemProp, typeof(System.String), this.AdminName.Get(context), this.AdminName.Direction.ToString(), true));
                AddLinkedOjbect("AdminName", this.AdminName_Item.Get(context));
                // The decrypted password is the value the script receives, so the encrypted form
                // must be what was stored in the argument.
                scriptArguments.Add(new ScriptArgument("Password", Password_ItemProp, typeof(PolicyExecutor.Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
                AddLinkedOjbect("Password", this.Password_Item.Get(context));
			   scriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            	scriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString, false));
            	scriptArguments.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            	scriptArguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<Object>), context, Results_x64, false));
            
			#endregion
			
			Execute64bit( scriptArguments,ExecutionEngineEnums.RunspaceType.rtNone,OutputType.Xml);
        }

     
    }
}
