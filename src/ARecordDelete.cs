/*
 * Defines a workflow activity that passes a domain name and an IP address, each with its linked
 * item, to the inherited ExecuteDebug along with an integer Result slot. CacheMetadata requires
 * display text for both of these inputs when the workflow is validated. Execute clears the shared
 * run-parameter dictionary before it builds its argument list.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ARecordDelete : ScriptActivity
    {
        public ARecordDelete() : base()
        {
            DisplayName = Activity_ResourceText.ARecordDelete_DisplayName;
        }

        public InArgument<string> DomainName { get; set; }
        public string DomainName_DisplayArg { get; set; }
        public InArgument<object> DomainName_Item { get; set; }
        public string DomainName_ItemProp { get; set; }

        public InArgument<string> IPAddress { get; set; }
        public string IPAddress_DisplayArg { get; set; }
        public InArgument<object> IPAddress_Item { get; set; }
        public string IPAddress_ItemProp { get; set; }

        public InArgument<string> DNSServer { get; set; }
        public string DNSServer_DisplayArg { get; set; }
        public InArgument<object> DNSServer_Item { get; set; }
        public string DNSServer_ItemProp { get; set; }

        /// <summary>
        /// The checks read the text as typed in the _DisplayArg properties, not the bound
        /// InArguments.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.ARecordDelete_IP_Domain_Label, DomainName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ARecordDelete_IP_IPAddress_Label, IPAddress_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();


            // Arguments go in the order DomainName, IPAddress, Result. Each input's linked item is
            // registered under the same name right after its ScriptArgument.
            lstScriptArgs.Add(new ScriptArgument("DomainName", DomainName_ItemProp, typeof(string), DomainName.Get(context), DomainName.Direction.ToString(), true));
            AddLinkedOjbect("DomainName", DomainName_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("IPAddress", IPAddress_ItemProp, typeof(string), IPAddress.Get(context), IPAddress.Direction.ToString(), true));
            AddLinkedOjbect("IPAddress", IPAddress_Item.Get(context));
            // Result uses the overload that takes the context and the bound argument, not a value
            // read from it.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }

}
