/*
 * Runs a script that lists the services a given service depends on. The single Service input is
 * checked at design time through its display text. At run time, Execute defers to LoadScript.
 * LoadScript builds the argument list with a formatter for the Dependencies output and runs it
 * through ExecuteDebug.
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
    public sealed class GetServiceDependencies : ScriptActivity
    {
        public InArgument<string> Service { get; set; }

        public string Service_DisplayArg { get; set; }
        public InArgument<object> Service_Item { get; set; }
        public string Service_ItemProp { get; set; }

        public OutArgument<System.Collections.Generic.IEnumerable<object>> Dependencies { get; set; }

        public GetServiceDependencies()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetServiceDependencies_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        { base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetServiceDependencies_IP_Service_Label, Service_DisplayArg);
        }

        /// <summary>
        /// All run-time work happens in LoadScript, which is public and can also be called directly
        /// with a context.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            LoadScript(context);
        }

        public void LoadScript(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            // Cleared before the Service linked object is added, so only this run's object is
            // present.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Service", Service_ItemProp, typeof(string), this.Service.Get(context), this.Service.Direction.ToString(), true));
            AddLinkedOjbect("Service", Service_Item.Get(context));

            // Results for Dependencies go through a dictionary formatter that keeps ServiceName,
            // DisplayName and Status under the key "Dependencies".
            arguments.Add(new ScriptArgument("Dependencies", typeof(System.Collections.Generic.IEnumerable<object>), context, this.Dependencies, false, new ResultsFormatterDic(new string[] { "ServiceName", "DisplayName", "Status" }, "Dependencies")));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Uses ExecuteDebug rather than the 64-bit runner the site activities use.
            ExecuteDebug(arguments);
        }

    }
}
