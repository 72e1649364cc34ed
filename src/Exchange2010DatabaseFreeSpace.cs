using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Windows;
using System.Management.Automation;

using DataProvider;
using log4net;
using System.Security.Cryptography.X509Certificates;

using System.Activities;
using System.ComponentModel;
using System.Security.Principal;
using System.Security.Policy;
using System.Runtime.Remoting;

using System.Resources;

using System.Xml.XPath;
using System.Windows.Markup;



namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that reports the free space of a database, queried through a given domain
    /// controller.
    /// </summary>
    public sealed class Exchange2010DatabaseFreeSpace : ScriptActivity
    {
        public Exchange2010DatabaseFreeSpace()
        {
            //Localization	
            this.DisplayName = GVCommon.Activity_ResourceText.Exchange2010DatabaseFreeSpace_DisplayName;
        }

        // Define an activity input argument of type string
        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<Object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }
        
        public InArgument<string> DomainController { get; set; }
        public string DomainController_DisplayArg { get; set; }
        public InArgument<Object> DomainController_Item { get; set; }
        public string DomainController_ItemProp { get; set; }

        // Define an activity output argument of type string
        public OutArgument<String> FreeSpace { get; set; }
        
        public OutArgument<String> OutPut_64 { get; set; }

        /// <summary>
        /// Both Database and DomainController are required at design time.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            //You must call CacheMetadata in your overriden method
            base.CacheMetadata(metadata);

            //Add validations here
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Exchange2010DatabaseFreeSpace_IP_Database_Label, Database_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Exchange2010DatabaseFreeSpace_IP_DomainController_Label, DomainController_DisplayArg);
        }

        /// <summary>
        /// Passes both inputs in and binds FreeSpace and Result, then runs the script only when the
        /// process is 64-bit.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            //Initialize the list
            m_dicRunParameters.Clear();

            //Mandatory arguments
            args.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            // Each linked item uses the name of its argument.
            AddLinkedOjbect("Database", Database_Item.Get(context));
            args.Add(new ScriptArgument("DomainController", DomainController_ItemProp, typeof(string), DomainController.Get(context), DomainController.Direction.ToString(), true));
            AddLinkedOjbect("DomainController", DomainController_Item.Get(context));
            
            //Output parameters
            args.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            // Declared here as string to match the out argument.
            args.Add(new ScriptArgument("FreeSpace", typeof(string), context, FreeSpace, false));
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // The script runs in the 64-bit PowerShell, also from a 32-bit process; on a 32-bit
            // system nothing runs, and no output, Result included, is set by this method.
            if (PolicyExecutor.Utils.OSDetection.IsWin64BitOS(Environment.OSVersion))
            {
                // XML output, as text output would bring back neither FreeSpace nor Result.
                Execute64bit(args, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
            }
        }
    }

}
