/*
 * Workflow activity that runs a SQL query through the inherited script runner. It takes the same
 * connection settings as the connect activity, plus the query text and an output delimiter, and
 * exposes a ResultSet output. CacheMetadata checks only the Database display text. Execute reads
 * each input from the context, pairs it with its item-property string and registers its linked
 * object under the same name. It then appends Result and ResultSet as output entries, which
 * receive the context and the OutArgument instead of a value, and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class ExecuteSQLQuery : ScriptActivity
    {
        public ExecuteSQLQuery()
            : base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ExecuteSQLQuery_DisplayName;

            // Both defaults come from the bool-to-InArgument implicit conversion. A new instance
            // is local and uses SQL authentication until changed in the designer.
            IsLocal = true;
            SqlAuthentication = true;
        }

        [Description("Database user network login. Should be in the form of \"<domain>\\\\<user>\" (not required if Local).")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_User_Label)]
        public InArgument<String> User { get; set; }
        /// <summary>
        /// Display text for User; only Database's display text is validated in this class.
        /// </summary>
        public String User_DisplayArg { get; set; }
        /// <summary>
        /// Read in Execute and registered through AddLinkedOjbect under the key "User".
        /// </summary>
        public InArgument<object> User_Item { get; set; }
        /// <summary>
        /// Passed as the second ScriptArgument argument for User.
        /// </summary>
        public String User_ItemProp { get; set; }

        /// <summary>
        /// The value read from this argument is cast to string and passed through
        /// EncryptUtil.Decrypt in Execute. That entry also ends with an extra false.
        /// </summary>
        [Description("Database user network password (not required if Local).")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_Password_Label, true, false)]
        public InArgument<Password> Password { get; set; }
        public String Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public String Password_ItemProp { get; set; }

        [Description("Database to execute query on.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_Database_Label)]
        public InArgument<String> Database { get; set; }
        public String Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public String Database_ItemProp { get; set; }

        [Description("Server, Excluding Protocol, Pipe and Instance Name.  If Named Instances are in use, syntax is \"ServerName\\\\InstanceName\".")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_Server_Label)]
        public InArgument<String> Server { get; set; }
        public String Server_DisplayArg { get; set; }
        public InArgument<object> Server_Item { get; set; }
        public String Server_ItemProp { get; set; }

        /// <summary>
        /// The pattern allows exactly one of tcp, np, lpc or rpc. Unlike the connect activity, no
        /// Combobox property type is given here.
        /// </summary>
        [Description(@"Server connection protocol that is in use (if not default). Syntax: (#>tcp<#|#>np<#|#>lpc<#|#>rpc<#).")]
        [GVCommon.RegExSyntaxAttribute(@"(tcp|np|lpc|rpc)")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_Protocol_Label)]
        public InArgument<String> Protocol { get; set; }
        public String Protocol_DisplayArg { get; set; }
        public InArgument<object> Protocol_Item { get; set; }
        public String Protocol_ItemProp { get; set; }

        [Description("Database unique pipe name. Syntax: (#>\\\\.<#|.|\\\\<pipename>\\pipe\\sql\\query|<pipename>)")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_Pipe_Label)]
        public InArgument<String> Pipe { get; set; }
        public String Pipe_DisplayArg { get; set; }
        public InArgument<object> Pipe_Item { get; set; }
        public String Pipe_ItemProp { get; set; }

        [Description("Indicates whether the database connection will be local.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_IsLocal_Label)]
        public InArgument<bool> IsLocal { get; set; }
        public String IsLocal_DisplayArg { get; set; }
        public InArgument<object> IsLocal_Item { get; set; }
        public String IsLocal_ItemProp { get; set; }

        [Description("Determines if the database connection is established using SQL Authentication by default.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_SqlAuthentication_Label)]
        public InArgument<bool> SqlAuthentication { get; set; }
        public String SqlAuthentication_DisplayArg { get; set; }
        public InArgument<object> SqlAuthentication_Item { get; set; }
        public String SqlAuthentication_ItemProp { get; set; }

        [Description("The database query to execute.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_SQLQuery_Label)]
        public InArgument<String> SQLQuery { get; set; }
        /// <summary>
        /// Display text for the query. CacheMetadata here does not check it, so an empty query is
        /// not rejected by this class.
        /// </summary>
        public String SQLQuery_DisplayArg { get; set; }
        public InArgument<object> SQLQuery_Item { get; set; }
        public String SQLQuery_ItemProp { get; set; }

        [Description("The character used to separate each column in the output results (default is comma if blank).")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_OutputDelimiter_Label)]
        public InArgument<String> OutputDelimiter { get; set; }
        /// <summary>
        /// No default is set in this class. Whatever Execute reads, blank included, goes into the
        /// list unchanged.
        /// </summary>
        public String OutputDelimiter_DisplayArg { get; set; }
        public InArgument<object> OutputDelimiter_Item { get; set; }
        public String OutputDelimiter_ItemProp { get; set; }

        /// <summary>
        /// Has no display-text or item-property member. Execute registers it only as the final
        /// output entry, bound through the context.
        /// </summary>
        [Description("The resulting output of the database query.")]
        [GVCommon.GvcPropertyInfo(GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_ResultSet_Label)]
        public OutArgument<IEnumerable<object>> ResultSet { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Database is the only setting validated, and the check runs after the base
            // registration.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ExecuteSQLQuery_IP_Database_Label, Database_DisplayArg);
        }

        #region Execute
        /// <summary>
        /// Script Execution Method
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // The list is rebuilt on each run in the order below. The last two entries are the
            // outputs.
            List<ScriptArgument> parameters = new List<ScriptArgument>();
            // Clears the inherited m_dicRunParameters so this run starts without entries from an
            // earlier one.
            m_dicRunParameters.Clear();

            // Required Argument
            parameters.Add(new ScriptArgument("User", User_ItemProp, typeof(String), User.Get(context), this.User.Direction.ToString(), true));
            this.AddLinkedOjbect("User", User_Item.Get(context));

            // Required Argument - Password Encrypt
            parameters.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            // The linked-object key "Password" matches the ScriptArgument name, as it does for
            // every setting here.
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
            this.AddLinkedOjbect("SqlAuthentication", SqlAuthentication_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("IsLocal", IsLocal_ItemProp, typeof(bool), IsLocal.Get(context), this.IsLocal.Direction.ToString(), true));
            // IsLocal is added after SqlAuthentication, which is the reverse of their declaration
            // order.
            this.AddLinkedOjbect("IsLocal", IsLocal_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("SQLQuery", SQLQuery_ItemProp, typeof(String), SQLQuery.Get(context), this.SQLQuery.Direction.ToString(), true));
            this.AddLinkedOjbect("SQLQuery", SQLQuery_Item.Get(context));

            // Required Argument
            parameters.Add(new ScriptArgument("OutputDelimiter", OutputDelimiter_ItemProp, typeof(String), OutputDelimiter.Get(context), this.OutputDelimiter.Direction.ToString(), true));
            this.AddLinkedOjbect("OutputDelimiter", OutputDelimiter_Item.Get(context));

            // Standard Result
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Standard Output Parameter
            parameters.Add(new ScriptArgument("ResultSet", typeof(IEnumerable<object>), context, this.ResultSet, false));
		
            // The list ends with Result and then ResultSet. Both are given the context and the
            // argument itself rather than an already-read value.
            ExecuteDebug(parameters);
        }
        #endregion
    }
}
