/*
 * Declares an activity that passes a Computer string and an integer Result to the inherited
 * ExecuteDebug. Computer has a value, display string, linked object and item property name. Its
 * display string is checked at preparation time under the literal label "Computer", and the
 * constructor fixes the shown name.
 */
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class StartVirtualMachine : ScriptActivity
    {
        public StartVirtualMachine()
        {
            this.DisplayName = "Start Virtual Machine";
        }

        public InArgument<string> Computer { get; set; }

        public string Computer_DisplayArg { get; set; }

        public InArgument<object> Computer_Item { get; set; }

        public string Computer_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
        }

        /// <summary>
        /// Every run empties the inherited dictionary, then adds Computer, links its object under
        /// "Computer" and appends Result last.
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
