/*
 * Workflow activity that takes a naming context, checks it at design time as a required value and
 * as a domain name, and at run time passes it with two outputs to ExecuteDebug. The outputs are a
 * USNResults collection of objects and an integer Result. Unlike the domain-based activities here,
 * it adds no AssemblyName argument and does not pass its input through CleanDNSpaces.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class HighestCommittedUSN : ScriptActivity
    {
        public HighestCommittedUSN()
        {
            this.DisplayName = Activity_ResourceText.HighestCommittedUSN_DisplayName;
        }

        public InArgument<string> NamingContext { get; set; }
        public string NamingContext_DisplayArg { get; set; }
        public InArgument<object> NamingContext_Item { get; set; }
        public string NamingContext_ItemProp { get; set; }


        /// <summary>
        /// Output only: it has no display string or linked item, and Execute binds it through the
        /// context.
        /// </summary>
        public OutArgument<IEnumerable<object>> USNResults { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.HighestCommittedUSN_IP_NamingContext_Label, NamingContext_DisplayArg);

            // The naming context is validated with the same domain-name check the other activities
            // apply to their Domain input.
            ActiveDirectoryUtil.ValidateDomainNameArgument(metadata, NamingContext, this.DisplayName);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            // The run-parameter dictionary is an instance field and is cleared before this run's
            // linked object is added.
            m_dicRunParameters.Clear();

            lstScriptArgs.Add(new ScriptArgument("NamingContext", NamingContext_ItemProp, typeof(string), NamingContext.Get(context), NamingContext.Direction.ToString(), true));
            AddLinkedOjbect("NamingContext", NamingContext_Item.Get(context));

            // USNResults and Result are both passed as the context plus the argument itself, so
            // each is bound as an output rather than read.
            lstScriptArgs.Add(new ScriptArgument("USNResults", typeof(IEnumerable<object>), context, USNResults, false));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }
}
