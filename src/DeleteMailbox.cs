/*
 * Builds a workflow activity around one e-mail address. At design time it checks that the address
 * has display text. At run time it clears the inherited run-parameter dictionary, adds the address
 * and its linked item, appends four output slots and hands the whole list to one Execute64bit
 * call.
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
    public sealed class DeleteMailbox : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> Email { get; set; }
        public string Email_DisplayArg { get; set; }
        public InArgument<Object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }

        /* Output parameters */
        public OutArgument<String> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public DeleteMailbox()
        {
            //Localization	
            this.DisplayName = GVCommon.Activity_ResourceText.DeleteMailbox_DisplayName;

        }

        /// <summary>
        /// The label passed with the display text is the literal "Email" rather than a localized
        /// resource string.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            //You must call CacheMetadata in your overriden method
            base.CacheMetadata(metadata);

            //Add validations here
            ValidateRequiredString(metadata, "Email", Email_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            //Initialize the list
            m_dicRunParameters.Clear();

            //Mandatory arguments
            args.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), Email.Get(context), Email.Direction.ToString(), true));
            // The linked item is registered under the same name as the argument it belongs to.
            AddLinkedOjbect("Email", Email_Item.Get(context));
            
            //Output parameters
            args.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            // Result is inherited from ScriptActivity. Each output hands over the context and its
            // OutArgument instead of a value.
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            args.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));

            // A single call with runspace type rtNone and Xml output runs the whole list, input
            // and outputs together.
            Execute64bit(args, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }

}
