using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// Builds an HTML table through a PowerShell script from a collection and a property name,
    /// returning it both as a collection and as a single string.
    /// </summary>
    public sealed class HtmlTable : ScriptActivity
    {
        public HtmlTable()
        {
            DisplayName = Activity_ResourceText.HtmlTable_DisplayName;
        }

        public InArgument<IEnumerable<object>> Data
        {
            get;
            set;
        }

        public string Data_DisplayArg { get; set; }
        public InArgument<object> Data_Item { get; set; }
        public string Data_ItemProp { get; set; }


        // Define an activity input argument of type string
        public InArgument<string> Property
        {
            get;
            set;
        }

        public string Property_DisplayArg { get; set; }
        public InArgument<object> Property_Item { get; set; }
        public string Property_ItemProp { get; set; }

        public OutArgument<IEnumerable<object>> TableHtml
        {
            get;
            set;
        }

        public OutArgument<string> TableHtmlString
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

            ValidateRequiredString(metadata, Activity_ResourceText.HtmlTable_IP_Data_Label , Data_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            // Get the runtime value from the Text property.
            List<ScriptArgument> lstScrptArgs = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Gather activity properties in the same order they are defined in the script file by
            // creating an ScriptArgument object and adding it to our runtime parameter list.

            lstScrptArgs.Add(new ScriptArgument("Data", Data_ItemProp, typeof(string), null, Data.Direction.ToString(), true));
            // Unlike the other inputs, this takes Data itself rather than a separate Data_Item, so
            // Data_Item is never read.
            AddLinkedOjbect("Data", Data.Get(context));

            lstScrptArgs.Add(new ScriptArgument("Property", Property_ItemProp, typeof(string), Property.Get(context), Property.Direction.ToString(), true));
            AddLinkedOjbect("Property", Property_Item.Get(context));

            // Gether output results in the same way we did for input properties. However, in this case
            // out parameters are not from external objects but from the activity's variables.
            lstScrptArgs.Add(new ScriptArgument("TableHtml", typeof(IEnumerable<object>), context, TableHtml, false));
            lstScrptArgs.Add(new ScriptArgument("TableHtmlString", typeof(string), context, TableHtmlString, false));
            // Here Result comes after the other outputs, not first as in the other activities; if
            // the script binds arguments by position, this order has to match its parameter order.
            lstScrptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(lstScrptArgs);
        }

    }
}
