/*
 * Builds a workflow activity that takes a database and exposes a mailbox count and a store size as
 * string outputs, plus the text output and Result. CacheMetadata requires the database's display
 * text. Execute clears the inherited run-parameter dictionary, adds the database with its linked
 * item, registers the outputs and calls Execute64bit once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Xml;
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
    public sealed class ExchangeDatabaseStatistics : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<Object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }

        /* Output parameters */
        public OutArgument<String> OutPut_64 { get; set; }
        /// <summary>
        /// Both the count and the size are strings, and their ScriptArgument entries below use
        /// typeof(string) to match.
        /// </summary>
        public OutArgument<String> MailboxCount { get; set; }
        public OutArgument<String> StoreSize { get; set; }

        public ExchangeDatabaseStatistics()
        {
            //Localization	
            this.DisplayName = GVCommon.Activity_ResourceText.ExchangeDatabaseStatistics_DisplayName;

        }

        /// <summary>
        /// Runs while the activity is prepared, so a missing database text is reported before
        /// execution.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            //You must call CacheMetadata in your overriden method
            base.CacheMetadata(metadata);

            //Add validations here
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ExchangeDatabaseStatistics_IP_Database_Label, Database_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            //Initialize the list
            m_dicRunParameters.Clear();

            //Mandatory arguments
            args.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            // The linked item is registered under the input's name "Database".
            AddLinkedOjbect("Database", Database_Item.Get(context));
            
            //Output parameters
            args.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            args.Add(new ScriptArgument("MailboxCount", typeof(string), context, MailboxCount, false));
            args.Add(new ScriptArgument("StoreSize", typeof(string), context, StoreSize, false));
            // There is no ResultString or Results_x64 here. Result is inherited from
            // ScriptActivity.
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // One call with runspace type rtNone and Xml output runs all inputs and outputs
            // together.
            Execute64bit(args, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }

}
