/*
 * Declares an activity that sends a Computer string and an integer Result to the inherited
 * ExecuteDebug as an ordered ScriptArgument list. Computer and Action each have a value, a display
 * string, a linked object and an item property name. CacheMetadata checks both display strings
 * while the workflow is being prepared.
 */
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class GetVirtualMachines : ScriptActivity
    {
        public GetVirtualMachines()
        {
            this.DisplayName = "Get Virtual Machines";
        }
        public InArgument<string> Computer { get; set; }

        public string Computer_DisplayArg { get; set; }

        public InArgument<object> Computer_Item { get; set; }

        public string Computer_ItemProp { get; set; }
        public InArgument<string> Action { get; set; }

        public string Action_DisplayArg { get; set; }

        public InArgument<object> Action_Item { get; set; }

        public string Action_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
            ValidateRequiredString(metadata, "Action", Action_DisplayArg);
        }

        /// <summary>
        /// Builds a two-entry list, Computer then Result, after clearing the inherited
        /// run-parameter dictionary. Computer's linked object is recorded under the key "Computer".
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            var scriptArgument = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            scriptArgument.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            scriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            ExecuteDebug(scriptArgument);
        }
    }
}
