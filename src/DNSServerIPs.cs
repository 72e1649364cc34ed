/*
 * Defines a workflow activity that sends one computer name, with its linked item, to the inherited
 * ExecuteDebug. The list also carries two output slots, DNSServerIPlist as a sequence of objects
 * and an integer Result, both bound through the context.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.Activities.Validation;
using System.Windows;

namespace PolicyExecutor
{
    public sealed class DNSServerIPs : ScriptActivity
    {
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> DNSServerIPlist { get; set; }

        public DNSServerIPs() : base()
        {
            DisplayName = Activity_ResourceText.DNSServerIPs_DisplayName;
        }

        /// <summary>
        /// No input check is added here beyond what the base runs.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            lstScriptArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            // The output list is passed as the bound OutArgument with its declared type
            // IEnumerable<object>. Its value is not read here.
            lstScriptArgs.Add(new ScriptArgument("DNSServerIPlist", typeof(IEnumerable<object>), context, DNSServerIPlist, false));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }

}
