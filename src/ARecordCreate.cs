/*
 * Defines a workflow activity that takes three string inputs, Zone, Name and IPAddress, and checks
 * at validation time that each has display text. At run time it passes them, with their linked
 * items and an integer Result slot, to the inherited ExecuteDebug. Execute first clears the
 * run-parameter dictionary it shares with the base class. It then builds the argument list in the
 * order the inputs are declared.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ARecordCreate : ScriptActivity
    {
        public ARecordCreate() : base()
        {
            DisplayName = Activity_ResourceText.ARecordCreate_DisplayName;
        }

        /// <summary>
        /// Each input is a group of four members: the bound InArgument, the text as the user typed
        /// it, an optional linked item, and the name of the property to read from that item. Name
        /// and IPAddress below follow the same shape.
        /// </summary>
        public InArgument<string> Zone { get; set; }
        public string Zone_DisplayArg { get; set; }
        public InArgument<object> Zone_Item { get; set; }
        public string Zone_ItemProp { get; set; }

        public InArgument<string> Name { get; set; }
        public string Name_DisplayArg { get; set; }
        public InArgument<object> Name_Item { get; set; }
        public string Name_ItemProp { get; set; }

        public InArgument<string> IPAddress { get; set; }
        public string IPAddress_DisplayArg { get; set; }
        public InArgument<object> IPAddress_Item { get; set; }
        public string IPAddress_ItemProp { get; set; }

        /// <summary>
        /// The workflow runtime calls this when it validates the activity, before any Execute. The
        /// checks read the typed _DisplayArg text, not the bound InArguments.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.ARecordCreate_IP_Zone_Label, Zone_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ARecordCreate_IP_Name_Label, Name_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ARecordCreate_IP_Name_Label, IPAddress_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();


            // For an InArgument, Direction.ToString() yields "In", so each input carries that
            // direction string next to its value and item property name.
            lstScriptArgs.Add(new ScriptArgument("Zone", Zone_ItemProp, typeof(string), Zone.Get(context), Zone.Direction.ToString(), true));
            // The linked item is stored under the same key, "Zone", as the argument added just
            // before it.
            AddLinkedOjbect("Zone", Zone_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("Name", Name_ItemProp, typeof(string), Name.Get(context), Name.Direction.ToString(), true));
            AddLinkedOjbect("Name", Name_Item.Get(context));
            lstScriptArgs.Add(new ScriptArgument("IPAddress", IPAddress_ItemProp, typeof(string), IPAddress.Get(context), IPAddress.Direction.ToString(), true));
            AddLinkedOjbect("IPAddress", IPAddress_Item.Get(context));
            // Result is added last, through the overload that takes the context and the bound
            // argument itself rather than a value read from it.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }

}
