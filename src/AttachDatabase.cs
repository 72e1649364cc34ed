/*
 * Builds the script arguments for attaching a database and runs them through ExecuteDebug from the
 * ScriptActivity base. CacheMetadata checks the display args of the server, database and data file
 * inputs, but not the log file. Execute clears m_dicRunParameters, then pairs each input's value
 * and ItemProp with a linked object from AddLinkedOjbect. It finishes with AssemblyName and the
 * Result output.
 */
using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class AttachDatabase : ScriptActivity
    {       
      

        public AttachDatabase()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.AttachDatabase_DisplayName;
        }          

        /// <summary>
        /// Each input comes as four properties: the value, its DisplayArg, the linked Item and the
        /// ItemProp that Execute passes along with the value.
        /// </summary>
        public InArgument<string> Server { get; set; }

        public string Server_DisplayArg { get; set; }

        public InArgument<Object> Server_Item { get; set; }

        public string Server_ItemProp { get; set; }

        public InArgument<string> Database { get; set; }

        public string Database_DisplayArg { get; set; }

        public InArgument<Object> Database_Item { get; set; }

        public string Database_ItemProp { get; set; }

        public InArgument<string> DatabaseMdfFile { get; set; }

        public string DatabaseMdfFile_DisplayArg { get; set; }

        public InArgument<Object> DatabaseMdfFile_Item { get; set; }

        public string DatabaseMdfFile_ItemProp { get; set; }

        public InArgument<string> DatabaseLogFile { get; set; }

        public string DatabaseLogFile_DisplayArg { get; set; }

        public InArgument<Object> DatabaseLogFile_Item { get; set; }

        public string DatabaseLogFile_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Each display arg is paired with its resource label, so any message names the field.
            // DatabaseLogFile is left out, so it may stay unset.
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AttachDatabase_IP_Server_Label, this.Server_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AttachDatabase_IP_Database_Label, this.Database_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.AttachDatabase_IP_DatabaseMdfFile_Label, this.DatabaseMdfFile_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
           
		   List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
           // Cleared at the start of each run so entries from an earlier Execute on this instance
           // do not remain.
           m_dicRunParameters.Clear();
		   scriptArguments.Add(new ScriptArgument("Server", Server_ItemProp, typeof(System.String), this.Server.Get(context), this.Server.Direction.ToString(), true));
           AddLinkedOjbect("Server", this.Server_Item.Get(context));
           scriptArguments.Add(new ScriptArgument("Database", Database_ItemProp, typeof(System.String), this.Database.Get(context), this.Database.Direction.ToString(), true));
           AddLinkedOjbect("Database", this.Database_Item.Get(context));
		   // The log file is added before the data file, which differs from the order the
		   // properties are declared in.
		   scriptArguments.Add(new ScriptArgument("DatabaseLogFile", DatabaseLogFile_ItemProp, typeof(System.String), this.DatabaseLogFile.Get(context), this.DatabaseLogFile.Direction.ToString(), true));
           AddLinkedOjbect("DatabaseLogFile", this.DatabaseLogFile_Item.Get(context));
		   scriptArguments.Add(new ScriptArgument("DatabaseMdfFile", DatabaseMdfFile_ItemProp, typeof(System.String), this.DatabaseMdfFile.Get(context), this.DatabaseMdfFile.Direction.ToString(), true));
           AddLinkedOjbect("DatabaseMdfFile", this.DatabaseMdfFile_Item.Get(context));
		   // AssemblyName comes from the base class and gets no ItemProp or linked object.
		   scriptArguments.Add(new ScriptArgument("AssemblyName", typeof(System.String), this.AssemblyName.Get(context), this.AssemblyName.Direction.ToString(), true, false));
           // Built from the context and the Result argument, so the script's value can be written
           // back as an output.
           scriptArguments.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
           ExecuteDebug(scriptArguments);
        }
    }
}
