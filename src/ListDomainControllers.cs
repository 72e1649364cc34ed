/*
 * Workflow activity that takes a domain, checks it at design time as required and as a valid
 * domain name, and at run time hands it to ExecuteDebug with AssemblyName, an integer Result and a
 * ServerList output collection. The ServerList argument also carries a ResultsFormatterDic built
 * from two column names.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class ListDomainControllers : ScriptActivity
    {
        public ListDomainControllers()
        {
            this.DisplayName = Activity_ResourceText.ListDomainControllers_DisplayName;
        }
        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }


        /// <summary>
        /// Output only. Execute binds it through the context and attaches a formatter to it.
        /// </summary>
        public OutArgument<IEnumerable<object>> ServerList { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.ListDomainControllers_IP_Domain_Label, Domain_DisplayArg);

            // The expression is checked in addition to the display string checked just above.
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, Domain, this.DisplayName);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            // The run-parameter dictionary is an instance field and is cleared before this run's
            // linked domain object is added.
            m_dicRunParameters.Clear();

            // The domain read from the context is passed through CleanDNSpaces before it is
            // stored.
            lstScriptArgs.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), ActiveDirectoryUtil.CleanDNSpaces(Domain.Get(context)), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));

            lstScriptArgs.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // ServerList is added after Result. Its formatter is given the names
            // "DistinguishedName" and "FQDN" together with the string "object".
            lstScriptArgs.Add(new ScriptArgument("ServerList", typeof(IEnumerable<object>), context, ServerList, false, new ResultsFormatterDic(new string[] { "DistinguishedName", "FQDN" }, "object")));
            ExecuteDebug(lstScriptArgs);
        }
    }
}
