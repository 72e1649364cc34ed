/*
 * Runs a script that lists the services a given service depends on. Execute hands off to
 * LoadScript. LoadScript clears the shared run parameters, adds Service with its linked object,
 * and then adds the DependsOn and Result outputs before calling ExecuteDebug. Service's display
 * text is checked when metadata is cached.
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
    public sealed class GetServicesDependedOn : ScriptActivity
    {
        public InArgument<string> Service { get; set; }

        public string Service_DisplayArg { get; set; }
        public InArgument<object> Service_Item { get; set; }
        public string Service_ItemProp { get; set; }

        public OutArgument<System.Collections.Generic.IEnumerable<object>> DependsOn { get; set; }

        public GetServicesDependedOn()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetServicesDependedOn_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        { base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetServicesDependedOn_IP_Service_Label, Service_DisplayArg);
        }

        /// <summary>
        /// Only forwards to LoadScript, which holds the whole run.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            LoadScript(context);
        }

        public void LoadScript(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            // Emptied before the Service linked object is registered, so earlier runs leave
            // nothing behind.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Service", Service_ItemProp, typeof(string), this.Service.Get(context), this.Service.Direction.ToString(), true));
            AddLinkedOjbect("Service", Service_Item.Get(context));

            // Unlike the Dependencies output elsewhere, DependsOn is added with no results
            // formatter.
            arguments.Add(new ScriptArgument("DependsOn", typeof(System.Collections.Generic.IEnumerable<object>), context, DependsOn, false));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(arguments);
        }

    }
}
