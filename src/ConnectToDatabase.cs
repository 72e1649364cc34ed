/*
 * Workflow activity that collects SQL Server connection settings and hands them to the inherited
 * script runner. Each setting is an InArgument with three companion members: display text, a
 * linked-object argument and an item-property string. CacheMetadata validates only the Database
 * display text. Execute reads every argument from the context and wraps each value with its
 * item-property string in a ScriptArgument. It registers the matching linked object under the same
 * name through AddLinkedOjbect, appends the standard Result entry and passes the list to
 * ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class ConnectToDatabase : ScriptActivity
    {
        public ConnectToDatabase()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ConnectToDatabase_DisplayName;

            // Assigning a bool uses InArgument<bool>'s implicit conversion to a literal, so each
            // new instance starts as local with SQL authentication until the designer changes
            // them.
            IsLocal = true;
            SqlAuthentication = true;
        }

        [Description("Database user network login. Should be in the form of \"<domain>\\\\<user>\" (not required if Local).")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ConnectToDatabase_IP_User_Label)]
        public InArgument<String> User { get; set; }
        /// <summary>
        /// Designer display text for User; CacheMetadata here reads only Database_DisplayArg, so
        /// this value is not checked.
        /// </summary>
        public String User_DisplayArg { get; set; }
        /// <summary>
        /// Read in Execute and passed to AddLinkedOjbect under the key "User", the same name used
        /// for the User ScriptArgument.
        /// </summary>
        public InArgument<object> User_Item { get; set; }
        /// <summary>
        /// Passed as the second ScriptArgument constructor argument, right after the name "User".
        /// </summary>
        public String User_ItemProp { get; set; }

        /// <summary>
        /// Execute casts the value read from this argument to string and passes it through
        /// EncryptUtil.Decrypt before it goes into the list.
        /// </summary>
        [Description("Database user network password (not required if Local).")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ConnectToDatabase_IP_Password_Label, true, false)]
        public InArgument<Password> Password { get; set; }
        public String Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public String Password_ItemProp { get; set; }

        [Description("Database to connect to.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ConnectToDatabase_IP_Database_Label)]
        public InArgument<String> Database { get; set; }
        public String Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public String Database_ItemProp { get; set; }

        [Description("Server, Excluding Protocol, Pipe and Instance Name.  If Named Instances are in use, syntax is \"ServerName\\\\InstanceName\".")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ConnectToDatabase_IP_Server_Label)]
        public InArgument<String> Server { get; set; }
        public String Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public String Server_ItemProp { get; set; }

        /// <summary>
        /// The pattern allows one of four alternatives: tcp, np, lpc or rpc. In this class the
        /// GvcPropertyInfo also marks the field as a Combobox.
        /// </summary>
        [Description(@"Server connection protocol that is in use (if not default). Syntax: (#>tcp<#|#>np<#|#>lpc<#|#>rpc<#).")]
        [GVCommon.RegExSyntaxAttribute(@"(tcp|np|lpc|rpc)")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ConnectToDatabase_IP_Protocol_Label, GVCommon.PropertyType.Combobox)]
        public InArgument<String> Protocol { get; set; }
        public String Protocol_DisplayArg { get; set; }
        public InArgument<object> Protocol_Item { get; set; }
        public String Protocol_ItemProp { get; set; }

        [Description("Database unique pipe name. Syntax: (#>\\\\.<#|.|\\\\<pipename>\\pipe\\sql\\query|<pipename>)")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ConnectToDatabase_IP_Pipe_Label)]
        public InArgument<String> Pipe { get; set; }
        public String Pipe_DisplayArg { get; set; }
        public InArgument<object> Pipe_Item { get; set; }
        public String Pipe_ItemProp { get; set; }

        [Description("Indicates whether the database connection will be local.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ConnectToDatabase_IP_IsLocal_Label)]
        public InArgument<bool> IsLocal { get; set; }
        public String IsLocal_DisplayArg { get; set; }
        public InArgument<object> IsLocal_Item { get; set; }
        public String IsLocal_ItemProp { get; set; }

        [Description("Determines if the database connection is established using SQL Authentication by default.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ConnectToDatabase_IP_SqlAuthentication_Label)]
        public InArgument<bool> SqlAuthentication { get; set; }
        public String SqlAuthentication_DisplayArg { get; set; }
        public InArgument<object> SqlAuthentication_Item { get; set; }
        public String SqlAuthentication_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Runs after the base registration. Database is the only setting checked, and the
            // check receives the designer display string rather than the InArgument.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ConnectToDatabase_IP_Database_Label, Database_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // A new list is built on every run. Entries are appended in the order below and handed
            // over together at the end.
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            // Empties the inherited m_dicRunParameters at the start of each run, so nothing from
            // an earlier execution of this instance is left in it.
            m_dicRunParameters.Clear();

            // Required Argument
            parameters.Add(new ScriptArgument("User", User_ItemProp, typeof(String), User.Get(context), this.User.Direction.ToString(), true));
            // For every setting in this method, the linked-object key matches the ScriptArgument
            // name, here "User" for both.
            this.AddLinkedOjbect("User", User_Item.Get(context));

            // Required Argument - Password Encrypt
            parameters.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            // The Password entry ends with an extra false that the other settings do not pass.
            this.AddLinkedOjbect("Password", Password_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("Database", Database_ItemProp, typeof(String), Database.Get(context), this.Database.Direction.ToString(), true));
            this.AddLinkedOjbect("Database", Database_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("Server", Server_ItemProp, typeof(String), Server.Get(context), this.Server.Direction.ToString(), true));
            this.AddLinkedOjbect("Server", Server_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("Protocol", Protocol_ItemProp, typeof(String), Protocol.Get(context), this.Protocol.Direction.ToString(), true));
            this.AddLinkedOjbect("Protocol", Protocol_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("Pipe", Pipe_ItemProp, typeof(String), Pipe.Get(context), this.Pipe.Direction.ToString(), true));
            this.AddLinkedOjbect("Pipe", Pipe_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("SqlAuthentication", SqlAuthentication_ItemProp, typeof(bool), SqlAuthentication.Get(context), this.SqlAuthentication.Direction.ToString(), true));
            // SqlAuthentication and IsLocal are added in the reverse of their declaration order.
            this.AddLinkedOjbect("SqlAuthentication", SqlAuthentication_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("IsLocal", IsLocal_ItemProp, typeof(bool), IsLocal.Get(context), this.IsLocal.Direction.ToString(), true));
            this.AddLinkedOjbect("IsLocal", IsLocal_Item.Get(context));
        
            // Standard Result
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
		
            // Receives the full list, with Result as the last entry. This method sets no output
            // itself.
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
