/*
 * Runs a script that changes a service's startup type. Service is checked at design time through
 * its display text, and StartupType must be bound. Execute clears the shared run parameters, then
 * adds Service with its linked object, the StartupType value and the Result slot, and calls
 * ExecuteDebug.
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
    public sealed class SetServiceStartupType : ScriptActivity
    {
        public SetServiceStartupType()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.SetServiceStartupType_DisplayName;
        }

        public InArgument<string> Service { get; set; }

        public string Service_DisplayArg { get; set; }
        public InArgument<object> Service_Item { get; set; }
        public string Service_ItemProp { get; set; }

        /// <summary>
        /// Must be bound, but has no display text or item, so CacheMetadata does not check it by
        /// label.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> StartupType { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SetServiceStartupType_IP_Service_Label, Service_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared before the Service linked object is added, so only this run's object is
            // present.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Service", Service_ItemProp, typeof(string), this.Service.Get(context), this.Service.Direction.ToString(), true));
            AddLinkedOjbect("Service", Service_Item.Get(context));
            // Passed by value only; no linked object is registered for it.
            arguments.Add(new ScriptArgument("StartupType", typeof(string), this.StartupType.Get(context), this.StartupType.Direction.ToString(), true));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(arguments);
        }
    }
}
