/*
 * Defines a workflow activity that packs a target computer name, its linked item and two output
 * bindings into script arguments, then hands them to the inherited ExecuteDebug runner. The
 * adapter list comes back through NetworkAdapters, shaped by the four column names held in
 * lOutputElements.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CollectNetworkDetails : ScriptActivity
    {
        /// <summary>
        /// Column names handed to ResultsFormatterDic for NetworkAdapters; the list is static, so
        /// every instance shares it.
        /// </summary>
        private static List<string> lOutputElements = new List<string>(new string[] { "Adapter", "MacAddress", "IPv4", "IPv6" });

        public CollectNetworkDetails()
            : base()
        {
            DisplayName = Activity_ResourceText.CollectNetworkDetails_DisplayName;
            // Starting display text, which is the value CacheMetadata passes to
            // ValidateRequiredString for Computer.
            Computer_DisplayArg = "localhost";
        }

        public InArgument<string> Computer { get; set; }

        public string Computer_DisplayArg { get; set; }

        public InArgument<object> Computer_Item { get; set; }

        public string Computer_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> NetworkAdapters { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata); // For ACtivityValidationService
            ValidateRequiredString(metadata, "Computer", this.Computer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            parameters.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(string), Computer.Get(context), Computer.Direction.ToString(), true));
            // Registered under the same name "Computer" as the argument above, which ties the
            // linked item to that argument.
            AddLinkedOjbect("Computer", Computer_Item.Get(context));

            parameters.Add(new ScriptArgument("NetworkAdapters", typeof(IEnumerable<object>), context, NetworkAdapters, false,  new ResultsFormatterDic(lOutputElements, "object")));
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(parameters);
        }
    }
}
