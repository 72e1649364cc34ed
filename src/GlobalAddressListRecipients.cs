/*
 * Lists the recipients of a named global address list through a script run by Execute64bit.
 * CacheMetadata requires the GALName display text. Execute adds GALName with its item property and
 * linked object, binds OutPut_64, the Recipients collection, Result and Results_x64 to the
 * workflow context, and runs the list with RunspaceType.rtNone and XML output.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class GlobalAddressListRecipients : ScriptActivity
    {
        public GlobalAddressListRecipients()
        {
            DisplayName = "Global Address List Recipients";
        }


        public InArgument<string> GALName { get; set; }
        public string GALName_DisplayArg { get; set; }
        public InArgument<object> GALName_Item { get; set; }
        public string GALName_ItemProp { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Recipients { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // An empty GALName_DisplayArg is reported under the label "GALName".
            ValidateRequiredString(metadata,"GALName", this.GALName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Emptied first, so that parameters from a previous run do not carry over.
            m_dicRunParameters.Clear();

            // GALName is the only input, and it is added along with its item property.
            lstArgs.Add(new ScriptArgument("GALName", this.GALName_ItemProp, typeof(string), this.GALName.Get(context), this.GALName.Direction.ToString(), true));
            AddLinkedOjbect("GALName", this.GALName_Item.Get(context));

            lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));

            // Recipients is bound with the IEnumerable<object> collection type, matching its
            // declaration.
            lstArgs.Add(new ScriptArgument("Recipients", typeof(System.Collections.Generic.IEnumerable<object>), context, Recipients, false));

            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            lstArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));


            // Executes the list with RunspaceType.rtNone and OutputType.Xml.
            Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);

        }
    }
}
