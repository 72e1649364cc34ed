/*
 * Builds a workflow activity that takes one e-mail address and exposes a set of attributes of its
 * owner as separate string outputs, alongside the common result outputs. CacheMetadata requires
 * the address's display text. Execute clears the inherited run-parameter dictionary, adds the
 * address and its linked item, registers every output by name and passes the list to Execute64bit
 * once.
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
    public sealed class EmailAddressOwner : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> Email { get; set; }
        public string Email_DisplayArg { get; set; }
        public InArgument<Object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }

        /* Output parameters */
        public OutArgument<String> OutPut_64 { get; set; }
        /// <summary>
        /// Every owner attribute, WhenCreated included, is a string output, so callers receive text
        /// rather than typed values.
        /// </summary>
        public OutArgument<String> DistinguishedName { get; set; }
        public OutArgument<String> EmailAddresses { get; set; }
        public OutArgument<String> FirstName { get; set; }
        public OutArgument<String> LastName { get; set; }
        public OutArgument<String> Identity { get; set; }
        public OutArgument<String> OrganizationalUnit { get; set; }
        public OutArgument<String> SamAccountName { get; set; }
        public OutArgument<String> RecipientType { get; set; }
        public OutArgument<String> WhenCreated { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public EmailAddressOwner()
        {
            //Localization	
            this.DisplayName = GVCommon.Activity_ResourceText.EmailAddressOwner_DisplayName;

        }

        /// <summary>
        /// Runs while the activity is prepared, so a missing address text is reported before any
        /// execution.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            //You must call CacheMetadata in your overriden method
            base.CacheMetadata(metadata);

            //Add validations here
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.EmailAddressOwner_IP_Email_Label, Email_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            //Initialize the list
            m_dicRunParameters.Clear();

            //Mandatory arguments
            args.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), Email.Get(context), Email.Direction.ToString(), true));
            // The linked item shares the input's name "Email".
            AddLinkedOjbect("Email", Email_Item.Get(context));
            
            //Output parameters
            args.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            // Each attribute output is registered under a name string equal to its property name.
            // The string identifies the argument in the list, so renaming a property alone does
            // not change it.
            args.Add(new ScriptArgument("DistinguishedName", typeof(string), context, DistinguishedName, false));
            args.Add(new ScriptArgument("EmailAddresses", typeof(string), context, EmailAddresses, false));
            args.Add(new ScriptArgument("FirstName", typeof(string), context, FirstName, false));
            args.Add(new ScriptArgument("LastName", typeof(string), context, LastName, false));
            args.Add(new ScriptArgument("Identity", typeof(string), context, Identity, false));
            args.Add(new ScriptArgument("OrganizationalUnit", typeof(string), context, OrganizationalUnit, false));
            args.Add(new ScriptArgument("SamAccountName", typeof(string), context, SamAccountName, false));
            args.Add(new ScriptArgument("RecipientType", typeof(string), context, RecipientType, false));
            args.Add(new ScriptArgument("WhenCreated", typeof(string), context, WhenCreated, false));
            // Result is inherited from ScriptActivity, not declared in this class.
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            args.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            args.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));

            // A single call with Xml output and runspace type rtNone runs the full list.
            Execute64bit(args, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }

}
