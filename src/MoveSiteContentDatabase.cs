using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that moves the site at SiteURL into the content database named by
    /// DestinationDatabase.
    /// </summary>
    public sealed class MoveSiteContentDatabase : ScriptActivity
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
        /// Gets or sets the DestinationDatabase
        /// </summary>
        public InArgument<string> DestinationDatabase { get; set; }
       /// <summary>
        /// Gets or sets the DisplayName Of the Input Argument of the DestinationDatabase
        /// </summary>
        public string DestinationDatabase_DisplayArg { get; set; }
       /// <summary>
        /// Gets or sets the Object URL of the Input Argument of the DestinationDatabase
        /// </summary>
        public InArgument<Object> DestinationDatabase_Item { get; set; }
       /// <summary>
        /// Gets or sets the Item Property of the Input Argument of the DestinationDatabase
        /// </summary>
        public string DestinationDatabase_ItemProp { get; set; }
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
        /// Initializes a new instance of the MoveSiteContentDatabase class.
        /// </summary>
        public MoveSiteContentDatabase()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.MoveSiteContentDatabase_DisplayName;
        }
     
        /// <summary>
        /// Both inputs are checked at design time, so the step cannot be configured without a site
        /// and a target database.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.MoveSiteContentDatabase_IP_SiteURL_Label, this.SiteURL_DisplayArg);
            this.ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.MoveSiteContentDatabase_IP_DestinationDatabase_Label, this.DestinationDatabase_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
				#region Arguments
			   
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();
    
            
                // The shared run parameters are cleared before new links are recorded for this
                // execution.
                m_dicRunParameters.Clear();
              
                scriptArguments.Add(new ScriptArgument("SiteURL", SiteURL_ItemProp, typeof(System.String), this.SiteURL.Get(context), this.SiteURL.Direction.ToString(), true));
                AddLinkedOjbect("SiteURL", this.SiteURL_Item.Get(context));
                // The destination database name is passed with its ItemProp, like SiteURL, and its
                // linked object is recorded.
                scriptArguments.Add(new ScriptArgument("DestinationDatabase", DestinationDatabase_ItemProp, typeof(System.String), this.DestinationDatabase.Get(context), this.DestinationDatabase.Direction.ToString(), true));
                AddLinkedOjbect("DestinationDatabase", this.DestinationDatabase_Item.Get(context));
			   scriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64, false));
            	scriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString, false));
            	scriptArguments.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            	scriptArguments.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<Object>), context, Results_x64, false));
            
			#endregion
			
			Execute64bit( scriptArguments,ExecutionEngineEnums.RunspaceType.rtNone,OutputType.Xml);
        }

     
    }
}
