using GVCommon;
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;

namespace PolicyExecutor
{
    /// <summary>
    /// Sets the DNS Servers for the specified IP Address.
    /// </summary>
    public sealed class SetDNSServer : ScriptActivity
    {
        /// <summary>
        /// Constructor for the activity that initializes the display name.
        /// </summary>
        public SetDNSServer() : base()
        {
            DisplayName = Activity_ResourceText.SetDNSServer_DisplayName;
        }

        /// <summary>
        /// IP Address that one wants to set the dns server to
        /// </summary>
        public InArgument<string> IPaddr { get; set; }
        /// <summary>
        /// Displayed Input Argument as entered by user.  Used for both display and expression evaluation at runtime.
        /// </summary>
        public string IPaddr_DisplayArg { get; set; }
        /// <summary>
        /// Object containing the linked item, if any.  Note that the item will not exist, if this step is run remotely.
        /// </summary>
        public InArgument<object> IPaddr_Item { get; set; }
        /// <summary>
        /// Name of the property to retrieve from the linked item.
        /// </summary>
        public string IPaddr_ItemProp { get; set; }

        /// <summary>
        /// dns servers that one wants to set the dns server to
        /// </summary>
        public InArgument<string> DNSServers { get; set; }
        /// <summary>
        /// Displayed Input Argument as entered by user.  Used for both display and expression evaluation at runtime.
        /// </summary>
        public string DNSServers_DisplayArg { get; set; }
        /// <summary>
        /// Object containing the linked item, if any.  Note that the item will not exist, if this step is run remotely.
        /// </summary>
        public InArgument<object> DNSServers_Item { get; set; }
        /// <summary>
        /// Name of the property to retrieve from the linked item.
        /// </summary>
        public string DNSServers_ItemProp { get; set; }

        /// <summary>
        /// Only DNSServers is required. IPaddr may be left blank and is still passed to the script.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.SetDNSServer_IP_DNSServers_Label, DNSServers_DisplayArg);
        }

        /// <summary>
        /// IPaddr is sent before DNSServers, and Result always comes last.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            // An empty IPaddr is passed through as is. How it is interpreted is up to the script.
            lstScriptArgs.Add(new ScriptArgument("IPaddr", IPaddr_ItemProp, typeof(string), IPaddr.Get(context), IPaddr.Direction.ToString(), true));
            AddLinkedOjbect("IPaddr", IPaddr_Item.Get(context));
            // DNSServers is a single string, so several servers travel as one value and the script
            // decides how to split them.
            lstScriptArgs.Add(new ScriptArgument("DNSServers", DNSServers_ItemProp, typeof(string), DNSServers.Get(context), DNSServers.Direction.ToString(), true));
            AddLinkedOjbect("DNSServers", DNSServers_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }

    }
}
