/*
 * Defines a workflow activity that passes a domain and a mail exchanger, each with its linked
 * item, to the inherited ExecuteDebug along with an integer Result slot. Validation requires typed
 * text for both inputs. Execute clears the shared run-parameter dictionary before it builds the
 * argument list.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class MXRecordDelete : ScriptActivity
    {
        public MXRecordDelete() : base()
        {
            DisplayName = Activity_ResourceText.MXRecordDelete_DisplayName;
        }

        public InArgument<string> Domain { get; set; }
        public string Domain_DisplayArg { get; set; }
        public InArgument<object> Domain_Item { get; set; }
        public string Domain_ItemProp { get; set; }

        public InArgument<string> MailExchanger { get; set; }
        public string MailExchanger_DisplayArg { get; set; }
        public InArgument<object> MailExchanger_Item { get; set; }
        public string MailExchanger_ItemProp { get; set; }

        public OutArgument<object> ExportRequest { get; set; }

        /// <summary>
        /// Both checks read the text as typed in the _DisplayArg properties, under resource labels.
        /// The workflow runtime runs them before any Execute.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.MXRecordDelete_IP_Domain_Label, Domain_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MXRecordDelete_IP_MailExchanger_Label, MailExchanger_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            // Domain comes first, then MailExchanger. Each linked item is stored under the same
            // key as the argument added just before it.
            lstScriptArgs.Add(new ScriptArgument("Domain", Domain_ItemProp, typeof(string), Domain.Get(context), Domain.Direction.ToString(), true));
            AddLinkedOjbect("Domain", Domain_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("MailExchanger", MailExchanger_ItemProp, typeof(string), MailExchanger.Get(context), MailExchanger.Direction.ToString(), true));
            AddLinkedOjbect("MailExchanger", MailExchanger_Item.Get(context));
            // Result is added last, bound through the context overload rather than read as a
            // value.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }

}
