/*
 * Runs a script that starts a service, passing a StartupType and a Disabled flag along with the
 * service name. Execute defers to LoadScript. LoadScript clears the shared run parameters, adds
 * Service with its linked object, then adds the two extra values and the Result slot, and calls
 * ExecuteDebug. Only Service is checked in CacheMetadata.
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
    public sealed class StartService : ScriptActivity
    {
        public InArgument<string> Service { get; set; }

        public string Service_DisplayArg { get; set; }
        public InArgument<object> Service_Item { get; set; }
        public string Service_ItemProp { get; set; }

        /// <summary>
        /// An optional string; it is not checked at design time and gets no linked object.
        /// </summary>
        public InArgument<string> StartupType { get; set; }

        /// <summary>
        /// Neither member of this enum is read anywhere in this class.
        /// </summary>
        public enum eStartupType
        {
            Automatic,
            Manual
        }

        public InArgument<bool> Disabled { get; set; }

        public StartService()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.StartService_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        { base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.StartService_IP_Service_Label, Service_DisplayArg);
        }

        /// <summary>
        /// The whole run is in LoadScript, which is public and can be called directly with a
        /// context.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            LoadScript(context);
        }

        public void LoadScript(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Service", Service_ItemProp, typeof(string), this.Service.Get(context), this.Service.Direction.ToString(), true));
            AddLinkedOjbect("Service", Service_Item.Get(context));
            // Both values are read from their arguments and passed as plain values without item
            // properties.
            arguments.Add(new ScriptArgument("StartupType", typeof(string), this.StartupType.Get(context), this.StartupType.Direction.ToString(), true));
            arguments.Add(new ScriptArgument("Disabled", typeof(string), this.Disabled.Get(context), this.Disabled.Direction.ToString(), true));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(arguments);
        }

    }
}
