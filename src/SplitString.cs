using System.Activities;
using System.Collections.Generic;
using GVCommon;



namespace PolicyExecutor
{
    /// <summary>
    /// Passes the text and separator to a PowerShell script and returns the pieces as Tokens, with
    /// a numeric Result alongside.
    /// </summary>
    public sealed class SplitString : ScriptActivity
    {
        public SplitString()
        {
            DisplayName = Activity_ResourceText.SplitString_DisplayName;
        }

        // Define an activity input argument of type string
        public InArgument<string> StringToSplit
        {
            get;
            set;
        }

        /// <summary>
        /// Each input comes in three forms: the display text checked at design time, a linked
        /// object, and the name of the property to read from that object.
        /// </summary>
        public string StringToSplit_DisplayArg { get; set; }
        public InArgument<object> StringToSplit_Item { get; set; }
        public string StringToSplit_ItemProp { get; set; }


        // Define an activity input argument of type string
        public InArgument<string> Separator
        {
            get;
            set;
        }

        public string Separator_DisplayArg { get; set; }
        public InArgument<object> Separator_Item { get; set; }
        public string Separator_ItemProp { get; set; }


        public OutArgument<IEnumerable<object>> Tokens
        {
            get;
            set;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Call base CacheMetadata() to perform generic validation for new activity with 
            // script-related properties. 
            base.CacheMetadata(metadata);

            // Input validation shared by all activities
            ValidateRequiredString(metadata, Activity_ResourceText.SplitString_IP_StringToSplit_Label, StringToSplit_DisplayArg);
            // Only the display texts are checked here, so a blank field is reported at design
            // time, before any script runs.
            ValidateRequiredString(metadata, Activity_ResourceText.SplitString_IP_Separator_Label, Separator_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // Get the runtime value from the Text property.
            List<ScriptArgument> lstScrptArgs = new List<ScriptArgument>();

            // Cleared on every run so that linked objects left over from an earlier execution of
            // this activity are not handed to the script again.
            m_dicRunParameters.Clear();

            // Gather activity properties in the same order they are defined in the script file by
            // creating an ScriptArgument object and adding it to our runtime parameter list.
            lstScrptArgs.Add(new ScriptArgument("StringToSplit", StringToSplit_ItemProp, typeof(string), StringToSplit.Get(context), StringToSplit.Direction.ToString(), true));
            // The linked object is registered under the same name as the argument, which is how
            // the object and its property name are matched up.
            AddLinkedOjbect("StringToSplit", StringToSplit_Item.Get(context));

            lstScrptArgs.Add(new ScriptArgument("Separator", Separator_ItemProp, typeof(string), Separator.Get(context), Separator.Direction.ToString(), true));
            AddLinkedOjbect("Separator", Separator_Item.Get(context));

            // Gether output results in the same way we did for input properties. However, in this case
            // out parameters are not from external objects but from the activity's variables.
            lstScrptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Output arguments go after the inputs because the order of the list has to match the
            // order of the script's parameters.
            lstScrptArgs.Add(new ScriptArgument("Tokens", typeof(IEnumerable<object>), context, Tokens, false));

            ExecuteDebug(lstScrptArgs);
        }

    }
}
