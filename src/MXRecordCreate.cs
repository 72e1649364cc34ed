/*
 * Defines a workflow activity that collects five string inputs: Container, Owner, Preference,
 * MailExchanger and DNSServer. It requires typed text for every one of them when the workflow is
 * validated. At run time it passes each input, with its linked item, to the inherited
 * ExecuteDebug, followed by an integer Result slot. Execute clears the shared run-parameter
 * dictionary before it builds the list.
 */
using GVCommon;
using Microsoft.Win32;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using ZetaLongPaths;

namespace PolicyExecutor
{
    public sealed class MXRecordCreate : ScriptActivity
    {
        public MXRecordCreate() : base()
        {
            DisplayName = Activity_ResourceText.MXRecordCreate_DisplayName;
        }

        /// <summary>
        /// Each input is a group of four members: the bound value, the text as typed, an optional
        /// linked item, and the property name to read from that item. The next four inputs repeat
        /// this shape.
        /// </summary>
        public InArgument<string> Container { get; set; }
        public string Container_DisplayArg { get; set; }
        public InArgument<object> Container_Item { get; set; }
        public string Container_ItemProp { get; set; }

        public InArgument<string> Owner { get; set; }
        public string Owner_DisplayArg { get; set; }
        public InArgument<object> Owner_Item { get; set; }
        public string Owner_ItemProp { get; set; }

        public InArgument<string> Preference { get; set; }
        public string Preference_DisplayArg { get; set; }
        public InArgument<object> Preference_Item { get; set; }
        public string Preference_ItemProp { get; set; }

        public InArgument<string> MailExchanger { get; set; }
        public string MailExchanger_DisplayArg { get; set; }
        public InArgument<object> MailExchanger_Item { get; set; }
        public string MailExchanger_ItemProp { get; set; }

        public InArgument<string> DNSServer { get; set; }
        public string DNSServer_DisplayArg { get; set; }
        public InArgument<object> DNSServer_Item { get; set; }
        public string DNSServer_ItemProp { get; set; }

        public OutArgument<object> ExportRequest { get; set; }

        /// <summary>
        /// All five checks read the _DisplayArg text, each reported under its own resource label.
        /// They run at validation time, before any Execute.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.MXRecordCreate_IP_Container_Label, Container_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MXRecordCreate_IP_Owner_Label, Owner_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MXRecordCreate_IP_Preference_Label, Preference_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MXRecordCreate_IP_MailExchanger_Label, MailExchanger_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MXRecordCreate_IP_DnsServer_Label, DNSServer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            // Arguments are added in declaration order. Each ScriptArgument is followed by its
            // linked item under the same key, and Direction.ToString() gives "In" for every input.
            lstScriptArgs.Add(new ScriptArgument("Container", Container_ItemProp, typeof(string), Container.Get(context), Container.Direction.ToString(), true));
            AddLinkedOjbect("Container", Container_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("Owner", Owner_ItemProp, typeof(string), Owner.Get(context), Owner.Direction.ToString(), true));
            AddLinkedOjbect("Owner", Owner_Item.Get(context));
            // Preference is passed with type string, like the other inputs, even though it holds a
            // number.
            lstScriptArgs.Add(new ScriptArgument("Preference", Preference_ItemProp, typeof(string), Preference.Get(context), Preference.Direction.ToString(), true));
            AddLinkedOjbect("Preference", Preference_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("MailExchanger", MailExchanger_ItemProp, typeof(string), MailExchanger.Get(context), MailExchanger.Direction.ToString(), true));
            AddLinkedOjbect("MailExchanger", MailExchanger_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("DNSServer", DNSServer_ItemProp, typeof(string), DNSServer.Get(context), DNSServer.Direction.ToString(), true));
            AddLinkedOjbect("DNSServer", DNSServer_Item.Get(context));
            // Result is last and is bound through the overload that takes the context and the
            // OutArgument itself.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }

}
