/*
 * Defines a workflow activity that sends one computer name, with its linked item, to the inherited
 * ExecuteDebug. The list also carries two output slots, DNSZones as a sequence of objects and an
 * integer Result. There is no CacheMetadata override, so only the base class validation applies.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ZonesList : ScriptActivity
    {
        public ZonesList() : base()
        {
            DisplayName = Activity_ResourceText.ZonesList_DisplayName;
        }

        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> DNSZones { get; set; }

        /// <summary>
        /// Execute clears the shared run-parameter dictionary first, then adds Computer, DNSZones
        /// and Result in that order.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            lstScriptArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            // DNSZones is passed as the bound OutArgument with its declared type
            // IEnumerable<object>, through the overload that takes the context.
            lstScriptArgs.Add(new ScriptArgument("DNSZones", typeof(IEnumerable<object>), context, DNSZones, false));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }
}
