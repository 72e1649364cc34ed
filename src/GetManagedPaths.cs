using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that passes a URL to a script and returns the managed paths it finds. These
    /// come back as a collection in ManagedPaths, next to the usual output, result string and
    /// result code.
    /// </summary>
    public sealed class GetManagedPaths : ScriptActivity
    {       
        /// <summary>
        /// Gets or sets the URL
        /// </summary>
        public InArgument<string> URL { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the URL
        /// </summary>
        public string URL_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the URL
        /// </summary>
        public InArgument<Object> URL_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the URL
        /// </summary>
        public string URL_ItemProp { get; set; }
        /// <summary>
        /// Gets or sets the OutPut_64
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        /// <summary>
        /// Gets or sets the ResultString
        /// </summary>
        public OutArgument<string> ResultString { get; set; }
        /// <summary>
        /// Gets or sets the ManagedPaths
        /// </summary>
        public OutArgument<IEnumerable<object>> ManagedPaths { get; set; }
        /// <summary>
        /// Gets or sets the Results_x64
        /// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        /// <summary>
        /// Initializes a new instance of the GetManagedPaths class.
        /// </summary>
        public GetManagedPaths()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetManagedPaths_DisplayName;
        }
     
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetManagedPaths_IP_URL_Label, this.URL_DisplayArg);
        }

        /// <summary>
        /// The URL is the only input, and it is checked at design time through URL_DisplayArg.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
				#region Arguments
			   
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
            
                // Clearing here stops linked objects from an earlier run being mixed into this
                // one.
                m_dicRunParameters.Clear();
              
                scriptArguments.Add(new ScriptArgument("URL", URL_ItemProp, typeof(System.String), this.URL.Get(context), this.URL.Direction.ToString(), true));
                AddLinkedOjbect("URL", this.URL_Item.Get(context));
			   scriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            	// ManagedPaths is added as an output of IEnumerable<Object>. The script has to
            	// produce a value under this exact name for the workflow variable to be filled.
            	scriptArguments.Add(new ScriptArgument("ManagedPaths", typeof(System.Collections.Generic.IEnumerable<Object>), context, ManagedPaths, false));
            	scriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString, false));
            	scriptArguments.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            	scriptArguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<Object>), context, Results_x64, false));
            
			#endregion
			
			Execute64bit( scriptArguments,ExecutionEngineEnums.RunspaceType.rtNone,OutputType.Xml);
        }

     
    }
}
