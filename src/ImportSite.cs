using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that imports a site from a path, using an admin name and password.
    /// UpdateVersions is a required string passed through as-is.
    /// </summary>
    public sealed class ImportSite : ScriptActivity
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
        /// Gets or sets the UpdateVersions
        /// </summary>
        [RequiredArgument]
        public InArgument<string> UpdateVersions { get; set; }
        /// <summary>
        /// Gets or sets the Path
        /// </summary>
        public InArgument<string> Path { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the Path
        /// </summary>
        public string Path_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the Path
        /// </summary>
        public InArgument<Object> Path_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the Path
        /// </summary>
        public string Path_ItemProp { get; set; }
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
        /// Initializes a new instance of the ImportSite class.
        /// </summary>
        public ImportSite()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ImportSite_DisplayName;
        }
     
        /// <summary>
        /// SiteURL, Path and AdminName are validated by their display arguments. Password and
        /// UpdateVersions instead rely on their RequiredArgument attributes.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ImportSite_IP_SiteURL_Label, this.SiteURL_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ImportSite_IP_Path_Label, this.Path_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ImportSite_IP_AdminName_Label, this.AdminName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
				#region Arguments
			   
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
            
                // The shared run parameters are reset so that linked objects belong only to this
                // execution.
                m_dicRunParameters.Clear();
              
                scriptArguments.Add(new ScriptArgument("SiteURL", SiteURL_ItemProp, typeof(System.String), this.SiteURL.Get(context), this.SiteURL.Direction.ToString(), true));
                AddLinkedOjbect("SiteURL", this.SiteURL_Item.Get(context));
                // UpdateVersions has no item or linked object, so only its literal value reaches
                // the script. Its argument order differs from the property order, but arguments
                // are matched by name.
                scriptArguments.Add(new ScriptArgument("UpdateVersions", typeof(System.String), this.UpdateVersions.Get(context), this.UpdateVersions.Direction.ToString(), true));
                scriptArguments.Add(new ScriptArgument("Path", Path_ItemProp, typeof(System.String), this.Path.Get(context), this.Path.Direction.ToString(), true));
                AddLinkedOjbect("Path", this.Path_Item.Get(context));
                scriptArguments.Add(new ScriptArgument("AdminName", AdminName_ItemProp, typeof(System.String), this.AdminName.Get(context), this.AdminName.Direction.ToString(), true));
                AddLinkedOjbect("AdminName", this.AdminName_Item.Get(context));
                // The password is decrypted just before it is handed to the script. A value that
                // is not encrypted text as EncryptUtil expects will not yield the right password.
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
