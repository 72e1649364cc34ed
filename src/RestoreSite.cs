using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that restores a site at SiteURL from the backup at Path. Overwrite chooses
    /// whether an existing site is replaced.
    /// </summary>
    public sealed class RestoreSite : ScriptActivity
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
        /// Gets or sets the Overwrite
        /// </summary>
        public InArgument<bool> Overwrite { get; set; }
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
        /// Initializes a new instance of the RestoreSite class.
        /// </summary>
        public RestoreSite()
        {
            // Overwrite defaults to false, so unless a designer sets it, a restore never asks the
            // script to replace an existing site.
            this.DisplayName = GVCommon.Activity_ResourceText.RestoreSite_DisplayName;
			Overwrite = false;
        }
     
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RestoreSite_IP_SiteURL_Label, this.SiteURL_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RestoreSite_IP_Path_Label, this.Path_DisplayArg);
        }

        /// <summary>
        /// Overwrite is a bool, but it is boxed and declared to the script as a String type, so the
        /// script receives the boolean value under a string declaration.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
				#region Arguments
			   
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
            
                // The shared run parameters are cleared so that only this execution's links are
                // kept.
                m_dicRunParameters.Clear();
              
                scriptArguments.Add(new ScriptArgument("SiteURL", SiteURL_ItemProp, typeof(System.String), this.SiteURL.Get(context), this.SiteURL.Direction.ToString(), true));
                AddLinkedOjbect("SiteURL", this.SiteURL_Item.Get(context));
                scriptArguments.Add(new ScriptArgument("Path", Path_ItemProp, typeof(System.String), this.Path.Get(context), this.Path.Direction.ToString(), true));
                AddLinkedOjbect("Path", this.Path_Item.Get(context));
                scriptArguments.Add(new ScriptArgument("Overwrite", typeof(System.String), (object)this.Overwrite.Get(context), this.Overwrite.Direction.ToString(), true));
			   scriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            	scriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString, false));
            	scriptArguments.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            	scriptArguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<Object>), context, Results_x64, false));
            
			#endregion
			
			Execute64bit( scriptArguments,ExecutionEngineEnums.RunspaceType.rtNone,OutputType.Xml);
        }

     
    }
}
