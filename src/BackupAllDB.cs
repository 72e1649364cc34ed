using System;
using System.Collections.Generic;
using System.Activities;


namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that backs up all databases of a server instance using a user and password.
    /// Only Result is returned.
    /// </summary>
    public sealed class BackupAllDB : ScriptActivity
    {
        public BackupAllDB()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.BackupAllDB_DisplayName;
        }          
        /// <summary>
        /// Gets or sets the Server
        /// </summary>
        public InArgument<string> Server { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the Server
        /// </summary>
        public string Server_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the Server
        /// </summary>
        public InArgument<Object> Server_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the Server
        /// </summary>
        public string Server_ItemProp { get; set; }
        /// <summary>
        /// Gets or sets the Instance
        /// </summary>
        public InArgument<string> Instance { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the Instance
        /// </summary>
        public string Instance_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the Instance
        /// </summary>
        public InArgument<Object> Instance_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the Instance
        /// </summary>
        public string Instance_ItemProp { get; set; }
        /// <summary>
        /// Gets or sets the User
        /// </summary>
        public InArgument<string> User { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the User
        /// </summary>
        public string User_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the User
        /// </summary>
        public InArgument<Object> User_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the User
        /// </summary>
        public string User_ItemProp { get; set; }
        /// <summary>
        /// Gets or sets the Password
        /// </summary>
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
        /// Only Instance is validated. Server, User and Password may be left unset at design time.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);           
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.BackupAllDB_IP_Instance_Label, this.Instance_DisplayArg);
        }

        /// <summary>
        /// Password is not marked required here, yet it is always cast and decrypted, so an unset
        /// password still goes through EncryptUtil.Decrypt.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
       
		List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
            
        // The shared run parameters are cleared before links are recorded for this execution.
        m_dicRunParameters.Clear();
		scriptArguments.Add(new ScriptArgument("Password", Password_ItemProp, typeof(PolicyExecutor.Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
        AddLinkedOjbect("Password", this.Password_Item.Get(context));
        scriptArguments.Add(new ScriptArgument("User", User_ItemProp, typeof(System.String), this.User.Get(context), this.User.Direction.ToString(), true));
        AddLinkedOjbect("User", this.User_Item.Get(context));
        scriptArguments.Add(new ScriptArgument("Server", Server_ItemProp, typeof(System.String), this.Server.Get(context), this.Server.Direction.ToString(), true));
        AddLinkedOjbect("Server", this.Server_Item.Get(context));
		scriptArguments.Add(new ScriptArgument("Instance", Instance_ItemProp, typeof(System.String), this.Instance.Get(context), this.Instance.Direction.ToString(), true));
        AddLinkedOjbect("Instance", this.Instance_Item.Get(context));

		scriptArguments.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
           // Like AttachDatabase, this step runs through ExecuteDebug and returns no output text
           // or collections.
           ExecuteDebug(scriptArguments);
        
        }
    }
}
