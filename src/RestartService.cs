/*
 * Runs a script that restarts a service. It passes the service name with its linked object and a
 * Force flag. Service's display text is checked when metadata is cached. The Result output is
 * added to the list before the inputs, and the list is run through ExecuteDebug.
 */
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.Windows.Markup;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Management.Automation;
using System.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using PolicyExecutionEngine;
using GVCommon;
using ICSharpCode.SharpZipLib.Zip;
using log4net;

namespace PolicyExecutor
{
    public sealed class RestartService : ScriptActivity
    {
        public InArgument<string> Service { get; set; }

        public string Service_DisplayArg { get; set; }
        public InArgument<object> Service_Item { get; set; }
        public string Service_ItemProp { get; set; }

        /// <summary>
        /// Has no display text or linked item, so it is not checked in CacheMetadata.
        /// </summary>
        public InArgument<bool> Force { get; set; }

        public RestartService()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RestartService_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RestartService_IP_Service_Label, Service_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared before the Service linked object is added, so only this run's object is
            // present.
            m_dicRunParameters.Clear();

            // The output slot goes first here; the other service activities add it after their
            // inputs, except the stop activity.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            arguments.Add(new ScriptArgument("Service", Service_ItemProp, typeof(string), this.Service.Get(context), this.Service.Direction.ToString(), true));
            AddLinkedOjbect("Service", Service_Item.Get(context));

            // Force is passed as a plain value with no item property or linked object.
            arguments.Add(new ScriptArgument("Force", typeof(string), this.Force.Get(context), this.Force.Direction.ToString(), true));

            ExecuteDebug(arguments);
        }
    }
}
