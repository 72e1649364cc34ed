/*
 * Builds a workflow activity that takes a server name and a database, at least one of which must
 * have display text. It passes both, with their linked items, to the inherited Execute64bit call.
 * Besides the common outputs it exposes a list of objects and that list's count as a double.
 * Execute clears the inherited run-parameter dictionary, builds the inputs and then the outputs,
 * and calls once.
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
    public sealed class DisconnectedMailboxes : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> ServerName { get; set; }
        public string ServerName_DisplayArg { get; set; }
        public InArgument<Object> ServerName_Item { get; set; }
        public string ServerName_ItemProp { get; set; }

        public InArgument<string> Database { get; set; }
        public string Database_DisplayArg { get; set; }
        public InArgument<Object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }

        /* Output parameters */
        public OutArgument<String> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        public OutArgument<IEnumerable<object>> DisconnectedMailboxesList { get; set; }
        public OutArgument<double> DisconnectedMailboxesListCount { get; set; }

        public DisconnectedMailboxes()
        {
            //Localization	
            this.DisplayName = GVCommon.Activity_ResourceText.DisconnectedMailboxes_DisplayName;

        }

        /// <summary>
        /// At most one check runs. With ServerName empty, the Database text is checked under the
        /// Database label. With ServerName set to "EX1" and Database empty, the ServerName text is
        /// checked. With both filled, no check is made, so one of the two is enough.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            //You must call CacheMetadata in your overriden method
            base.CacheMetadata(metadata);

            //Add validations here
            if (String.IsNullOrEmpty(ServerName_DisplayArg)) ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.DisconnectedMailboxes_IP_Database_Label, Database_DisplayArg);
            else if (String.IsNullOrEmpty(Database_DisplayArg)) ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.DisconnectedMailboxes_IP_ServerName_Label, ServerName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            //Initialize the list
            m_dicRunParameters.Clear();

            //Mandatory arguments
            args.Add(new ScriptArgument("ServerName", ServerName_ItemProp, typeof(string), ServerName.Get(context), ServerName.Direction.ToString(), true));
            // Both inputs are always added, even if one was left empty at design time, so the run
            // receives whatever the unset argument yields.
            AddLinkedOjbect("ServerName", ServerName_Item.Get(context));
            args.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));
            
            //Output parameters
            args.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            args.Add(new ScriptArgument("DisconnectedMailboxesList", typeof(IEnumerable<object>), context, DisconnectedMailboxesList, false));
            // The count is registered as double, matching its OutArgument, rather than as an
            // integer type.
            args.Add(new ScriptArgument("DisconnectedMailboxesListCount", typeof(double), context, DisconnectedMailboxesListCount, false));
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            args.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));

            // Result, added above, is inherited from ScriptActivity. This single call with Xml
            // output carries the whole list.
            Execute64bit(args, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }

}
