/*
 * Workflow activity that takes a DSA list and a required DSA type and passes them to ExecuteDebug,
 * along with a QueueResults output collection and an integer Result. The DSA type defaults to
 * "Local". The DSA list is required at design time only for certain literal type values. No
 * AssemblyName argument is added.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class InboundQueue : ScriptActivity
    {
        /// <summary>
        /// The DSA list uses the same four-property group as the other activities. Its requirement
        /// depends on DSAType, as checked in CacheMetadata.
        /// </summary>
        public InArgument<string> DSAList { get; set; }
        public string DSAList_DisplayArg { get; set; }
        public InArgument<object> DSAList_Item { get; set; }
        public string DSAList_ItemProp { get; set; }

        [RequiredArgument]
        public InArgument<string> DSAType { get; set; }

        public OutArgument<IEnumerable<object>> QueueResults { get; set; }
        public InboundQueue()
        {
            this.DisplayName = Activity_ResourceText.InboundQueue_DisplayName;
            // Assigning a string here stores it as a literal expression. That is why CacheMetadata
            // can read it back as Literal<string>, and why, with this default, the DSA list is not
            // required.
            DSAType = "Local";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The DSA list is only checked here when DSAType is a literal. Only "Site" and
            // "DC", matched case-sensitively, make the DSA list required.
            Literal<string> dsaTypeLiteral = DSAType.Expression as Literal<string>;
            // A DSAType bound to a variable or expression is not a Literal<string>, so the value
            // becomes null. Comparing null with "Site" or "DC" is non-zero, so no check is made.
            string dsaTypeValue = dsaTypeLiteral != null ? dsaTypeLiteral.Value : null;
            if (string.Compare("Site", dsaTypeValue) == 0 ||
                string.Compare("DC", dsaTypeValue) == 0)
            {
                ValidateRequiredString(metadata, Activity_ResourceText.InboundQueue_IP_DSAList_Label, DSAList_DisplayArg);
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            // The run-parameter field is cleared each run before the DSA list's linked object is
            // added.
            m_dicRunParameters.Clear();
            lstScriptArgs.Add(new ScriptArgument("DSAList", DSAList_ItemProp, typeof(string), DSAList.Get(context), DSAList.Direction.ToString(), true));
            AddLinkedOjbect("DSAList", DSAList_Item.Get(context));

            // DSAType uses the constructor without an item property and has no linked object.
            lstScriptArgs.Add(new ScriptArgument("DSAType", typeof(string), DSAType.Get(context), DSAType.Direction.ToString(), true));
            // QueueResults and Result are bound as outputs through the context.
            lstScriptArgs.Add(new ScriptArgument("QueueResults", typeof(IEnumerable<object>), context, QueueResults, false));
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }
}
