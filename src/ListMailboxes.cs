/*
 * Lists mailboxes through a script run by Execute64bitBuildArgs, with an optional computer as
 * input. Execute adds Computer with its item property and linked object, and binds OutPut_64, the
 * Mailboxes collection, Result and Results_x64. It then appends four plain named arguments taken
 * from m_policy and from this activity's own type before running.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;

namespace PolicyExecutor
{
    public sealed class ListMailboxes : ScriptActivity
    {
        public ListMailboxes()
        {
            DisplayName = "List Mailboxes";
        }

        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Mailboxes { get; set; }
        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64 { get; set; }


        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Emptied before anything is added, so this run does not see parameters from an
            // earlier Execute.
            m_dicRunParameters.Clear();

            lstArgs.Add(new ScriptArgument("Computer", this.Computer_ItemProp, typeof(string), this.Computer.Get(context), this.Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", this.Computer_Item.Get(context));

            lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));

            lstArgs.Add(new ScriptArgument("Mailboxes", typeof(System.Collections.Generic.IEnumerable<object>), context, Mailboxes, false));

            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            lstArgs.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64, false));
            // These entries are built with only a Name and a Value. m_policy must be set before
            // Execute, or reading its members throws a NullReferenceException.
            lstArgs.Add(new ScriptArgument { Name = "PolicyName", Value = m_policy.PolicyName });
            lstArgs.Add(new ScriptArgument { Name = "PolicyId", Value = m_policy.PolicyID });
            // GetType().ToString() gives the full runtime type name, including the PolicyExecutor
            // namespace.
            lstArgs.Add(new ScriptArgument { Name = "ScriptActivityType", Value = this.GetType().ToString() });
            lstArgs.Add(new ScriptArgument { Name = "ScheduleId", Value = m_policy.PolicyScheduleId });

            // Unlike the other Exchange steps, this one calls Execute64bitBuildArgs, while keeping
            // RunspaceType.rtNone and XML output.
            Execute64bitBuildArgs(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        
        }
    }
}
