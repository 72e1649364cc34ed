using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that removes the content database named by DatabaseName. The script's status
    /// comes back through the output arguments and Result.
    /// </summary>
    public sealed class RemoveSiteContentDatabase : ScriptActivity
    {       
        /// <summary>
        /// Gets or sets the DatabaseName
        /// </summary>
        public InArgument<string> DatabaseName { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the DatabaseName
        /// </summary>
        public string DatabaseName_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the DatabaseName
        /// </summary>
        public InArgument<Object> DatabaseName_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the DatabaseName
        /// </summary>
        public string DatabaseName_ItemProp { get; set; }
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
        /// Initializes a new instance of the RemoveSiteContentDatabase class.
        /// </summary>
        public RemoveSiteContentDatabase()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RemoveSiteContentDatabase_DisplayName;
        }
     
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveSiteContentDatabase_IP_DatabaseName_Label, this.DatabaseName_DisplayArg);
        }

        /// <summary>
        /// DatabaseName is the only input. Its ItemProp is forwarded with the plain value and the
        /// linked object.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
				#region Arguments
			   
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
            
                // Clearing here keeps linked objects from an earlier run out of this one.
                m_dicRunParameters.Clear();
              
                scriptArguments.Add(new ScriptArgument("DatabaseName", DatabaseName_ItemProp, typeof(System.String), this.DatabaseName.Get(context), this.DatabaseName.Direction.ToString(), true));
                AddLinkedOjbect("DatabaseName", this.DatabaseName_Item.Get(context));
			   scriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            	scriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString, false));
            	scriptArguments.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            	scriptArguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<Object>), context, Results_x64, false));
            
			#endregion
			
			Execute64bit( scriptArguments,ExecutionEngineEnums.RunspaceType.rtNone,OutputType.Xml);
        }

     
    }
}
