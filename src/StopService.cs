/*
 * Runs a script that stops a service, with Force and Disable flags. Service's display text is
 * checked when metadata is cached. Execute clears the shared run parameters and adds Result first.
 * It then adds Service with its linked object and the two flags, and calls ExecuteDebug.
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
    public sealed class StopService : ScriptActivity
    {
        public InArgument<string> Service { get; set; }

        public string Service_DisplayArg { get; set; }
        public InArgument<object> Service_Item { get; set; }
        public string Service_ItemProp { get; set; }

        /// <summary>
        /// Neither flag has display text or a linked item, so neither is checked in CacheMetadata.
        /// </summary>
        public InArgument<bool> Force { get; set; }
        public InArgument<bool> Disable { get; set; }
        /// <summary>
        /// Not added to the argument list in Execute; the script's result goes through the
        /// inherited Result.
        /// </summary>
        public OutArgument<string> _Result { get; set; }

        public StopService()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.StopService_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        { base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.StopService_IP_Service_Label, Service_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared before the Service linked object is added, so only this run's object is
            // present.
            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            arguments.Add(new ScriptArgument("Service", Service_ItemProp, typeof(string), this.Service.Get(context), this.Service.Direction.ToString(), true));
            AddLinkedOjbect("Service", Service_Item.Get(context));

            // Force and Disable are read from their arguments and passed as plain values.
            arguments.Add(new ScriptArgument("Force", typeof(string), this.Force.Get(context), this.Force.Direction.ToString(), true));
            arguments.Add(new ScriptArgument("Disable", typeof(string), this.Disable.Get(context), this.Disable.Direction.ToString(), true));

            ExecuteDebug(arguments);
        }
    }
}
