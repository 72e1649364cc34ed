using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that hands a site URL, an item URL, a path and admin credentials to an export
    /// script and runs it as a 64-bit process with XML output. The script's results come back
    /// through OutPut_64, ResultString, Result and Results_x64.
    /// </summary>
    public sealed class ExportSite : ScriptActivity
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
        /// Gets or sets the ItemURL
        /// </summary>
        public InArgument<string> ItemURL { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the ItemURL
        /// </summary>
        public string ItemURL_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the ItemURL
        /// </summary>
        public InArgument<Object> ItemURL_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the ItemURL
        /// </summary>
        public string ItemURL_ItemProp { get; set; }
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
        /// Initializes a new instance of the ExportSite class.
        /// </summary>
        public ExportSite()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ExportSite_DisplayName;
        }
     
        /// <summary>
        /// Validation runs when the workflow is built, not when it runs. SiteURL, Path and
        /// AdminName are checked through their display-argument strings, while ItemURL is not
        /// checked. The Password is enforced separately by its RequiredArgument attribute.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ExportSite_IP_SiteURL_Label, this.SiteURL_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ExportSite_IP_Path_Label, this.Path_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ExportSite_IP_AdminName_Label, this.AdminName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
				#region Arguments
			   
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
            
                // The run parameters are shared state on the base class. Clearing them first keeps
                // links recorded by an earlier execution of this instance from reaching this run.
                m_dicRunParameters.Clear();
              
                // SiteURL, ItemURL, Path, AdminName and Password pass their ItemProp to the script
                // argument.
                scriptArguments.Add(new ScriptArgument("SiteURL", SiteURL_ItemProp, typeof(System.String), this.SiteURL.Get(context), this.SiteURL.Direction.ToString(), true));
                AddLinkedOjbect("SiteURL", this.SiteURL_Item.Get(context));
                scriptArguments.Add(new ScriptArgument("ItemURL", ItemURL_ItemProp, typeof(System.String), this.ItemURL.Get(context), this.ItemURL.Direction.ToString(), true));
                AddLinkedOjbect("ItemURL", this.ItemURL_Item.Get(context));
                scriptArguments.Add(new ScriptArgument("Path", Path_ItemProp, typeof(System.String), this.Path.Get(context), this.Path.Direction.ToString(), true));
                AddLinkedOjbect("Path", this.Path_Item.Get(context));
                scriptArguments.Add(new ScriptArgument("AdminName", AdminName_ItemProp, typeof(System.String), this.AdminName.Get(context), this.AdminName.Direction.ToString(), true));
                AddLinkedOjbect("AdminName", this.AdminName_Item.Get(context));
                // The Password argument is stored encrypted and is cast to string before
                // decrypting. The script receives the decrypted text, and the trailing false flag
                // marks this argument differently from the plain ones.
                scriptArguments.Add(new ScriptArgument("Password", Password_ItemProp, typeof(PolicyExecutor.Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
                AddLinkedOjbect("Password", this.Password_Item.Get(context));
			   // Outputs are bound through the context and the OutArgument itself, so the script
			   // can write them back after it runs. Their names must match the names the script
			   // sets.
			   scriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            	scriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString, false));
            	scriptArguments.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            	scriptArguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<Object>), context, Results_x64, false));
            
			#endregion
			
			// Every argument has to be added before this call, because the script sees only what
			// is in the list at this point.
			Execute64bit( scriptArguments,ExecutionEngineEnums.RunspaceType.rtNone,OutputType.Xml);
        }

     
    }
}
