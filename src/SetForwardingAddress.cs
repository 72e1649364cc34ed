/*
 * Passes a mailbox name and an email address to a script run by Execute64bit and returns its text
 * output, status code and result collection. CacheMetadata requires the display text of both
 * inputs. Execute adds each input with its item property and its linked object under the same
 * name. It then binds OutPut_64, Result and Results_x64 to the workflow context and runs the list
 * with RunspaceType.rtNone and XML output.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class SetForwardingAddress : ScriptActivity
    {
        public SetForwardingAddress()
        {
            DisplayName = "Set Forwarding Address";
        }

        public InArgument<string> MailboxName { get; set; }
        public string MailboxName_DisplayArg { get; set; }
        public InArgument<object> MailboxName_Item { get; set; }
        public string MailboxName_ItemProp { get; set; }
        public InArgument<string> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }


        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Both inputs are required, and each is reported under its own label when its display
            // text is missing.
            ValidateRequiredString(metadata,"Mailbox Name", this.MailboxName_DisplayArg);
            ValidateRequiredString(metadata, "Email Address", this.EmailAddress_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Emptied before this run's parameters go in.
            m_dicRunParameters.Clear();

            // MailboxName is added first and EmailAddress second, each with its item property and
            // input direction.
            ScriptArgument saMailboxName = new ScriptArgument("MailboxName", MailboxName_ItemProp, typeof(string), this.MailboxName.Get(context), this.MailboxName.Direction.ToString(), true);
            
            lstArgs.Add(saMailboxName);
            AddLinkedOjbect("MailboxName", this.MailboxName_Item.Get(context));

            // EmailAddress_Item is registered under the same name as the argument, "EmailAddress".
            lstArgs.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(string), this.EmailAddress.Get(context), this.EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", this.EmailAddress_Item.Get(context));

            lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));

            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            lstArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));

            // Runs the list with RunspaceType.rtNone and XML output.
            Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
