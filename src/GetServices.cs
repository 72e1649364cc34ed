/*
 * Runs a script that lists services on a computer, filtered by a required State value. Computer is
 * checked at design time through its display text. State relies on its RequiredArgument attribute.
 * Each argument gets a string or dictionary formatter. The same output-field list feeds both the
 * Services formatter and ExecuteDebug, and each call of Execute is logged.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Reflection;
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
    public sealed class GetServices : ScriptActivity
    {
        public InArgument<string> Computer { get; set; }

        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        /// <summary>
        /// Has no display text, item or item property, so it gets no linked object and no
        /// ValidateRequiredString check.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> State { get; set; }

        public OutArgument<System.Collections.Generic.IEnumerable<object>> Services { get; set; }

        /// <summary>
        /// Public and mutable, and shared by the Services formatter and the ExecuteDebug call;
        /// editing it changes both the kept fields and what ExecuteDebug receives.
        /// </summary>
        public List<string> lOutputElements = new List<string>(new string[] { "Name", "StartMode", "State", "Status", "Path", "ProcessId" });
        /// <summary>
        /// One logger for the type, resolved from the declaring type of the member being
        /// initialised.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public GetServices()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetServices_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetServices_IP_Computer_Label, Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            log.Info("GetServices Execute");
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true, new ResultFormatterString("Computer", ResultFormatterString.StringResultType.Object)));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            // Uses the overload without an item property and passes false where the other inputs
            // pass true.
            arguments.Add(new ScriptArgument("State", typeof(string), State.Get(context), State.Direction.ToString(), false, new ResultFormatterString("State", ResultFormatterString.StringResultType.Object)));

            // The formatter keeps the six names in lOutputElements under the key "object".
            arguments.Add(new ScriptArgument("Services", typeof(System.Collections.Generic.IEnumerable<object>), context, Services, false, new ResultsFormatterDic(this.lOutputElements, "object")));
            // Result gets a string formatter labelled "Results", unlike the other activities,
            // which add Result without one.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false, new ResultFormatterString("Results", ResultFormatterString.StringResultType.Object)));

            ExecuteDebug(arguments, this.lOutputElements);

        }
    }
}
