using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using GVCommon;
using System.Globalization;

namespace PolicyExecutor
{

    /// <summary>
    /// Formats a date as text through a PowerShell script using the Format pattern, with an option
    /// for UTC.
    /// </summary>
    public sealed class FormatDate : ScriptActivity
    {
        public FormatDate()
        {
            DisplayName = Activity_ResourceText.FormatDate_DisplayName;
            // Defaults to the date as given rather than converted to UTC.
            UTC = false;
        }

        public InArgument<DateTime> Date
        {
            get;
            set;
        }

        public string Date_DisplayArg { get; set; }
        public InArgument<object> Date_Item { get; set; }
        public string Date_ItemProp { get; set; }

        [RequiredArgument]
        public InArgument<string> Format
        {
            get;
            set;
        }

        public InArgument<bool> UTC
        {
            get;
            set;
        }

        public OutArgument<string> FormattedDate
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

            ValidateRequiredDate(metadata, Activity_ResourceText.FormatDate_IP_Date_Label, Date_DisplayArg, Date);
        }

        protected override void Execute(NativeActivityContext context)
        {   
          
            // Get the runtime value from the Text property.
            List<ScriptArgument> lstScrptArgs = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Gather activity properties in the same order they are defined in the script file by
            // creating an ScriptArgument object and adding it to our runtime parameter list.

            DateTime date = Date.Get(context);
            // Only the Date value is read here; the script gets the linked object and its property
            // name as well.
            lstScrptArgs.Add(new ScriptArgument("Date", Date_ItemProp, typeof(DateTime), date, Date.Direction.ToString(), true));
            AddLinkedOjbect("Date", Date_Item.Get(context));

            lstScrptArgs.Add(new ScriptArgument("Format", typeof(string), Format.Get(context), Format.Direction.ToString(), false));
            // The UTC flag is declared as a string argument although the value passed is a bool.
            lstScrptArgs.Add(new ScriptArgument("UTC", typeof(string), UTC.Get(context), UTC.Direction.ToString(), true));

            // Gether output results in the same way we did for input properties. However, in this case
            // out parameters are not from external objects but from the activity's variables.
            lstScrptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            lstScrptArgs.Add(new ScriptArgument("FormattedDate", typeof(string), context, FormattedDate, false));

            ExecuteDebug(lstScrptArgs);
        }

    }

    /// <summary>
    /// Formats a number as text through a PowerShell script, using the Format pattern and the
    /// current culture.
    /// </summary>
    public sealed class FormatNumber : ScriptActivity
    {
        public FormatNumber()
        {
            DisplayName = Activity_ResourceText.FormatNumber_DisplayName;
        }

        public InArgument<double> Number
        {
            get;
            set;
        }

        public string Number_DisplayArg { get; set; }
        public InArgument<object> Number_Item { get; set; }
        public string Number_ItemProp { get; set; }

        [RequiredArgument]
        public InArgument<string> Format
        {
            get;
            set;
        }

        public OutArgument<string> FormattedNumber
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

            ValidateRequiredNumber(metadata, Activity_ResourceText.FormatNumber_IP_Number_Label, Number_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            // Get the runtime value from the Text property.
            List<ScriptArgument> lstScrptArgs = new List<ScriptArgument>();

            m_dicRunParameters.Clear();


            // Gather activity properties in the same order they are defined in the script file by
            // creating an ScriptArgument object and adding it to our runtime parameter list.

            lstScrptArgs.Add(new ScriptArgument("Number", Number_ItemProp, typeof(double), Number.Get(context), Number.Direction.ToString(), true));
            AddLinkedOjbect("Number", Number_Item.Get(context));

            lstScrptArgs.Add(new ScriptArgument("Format", typeof(string), Format.Get(context), Format.Direction.ToString(), false));

            // The culture is read from the thread running the activity, so the same number can
            // come out differently on machines with different regional settings. This argument
            // takes its direction from Format.
            lstScrptArgs.Add(new ScriptArgument("CultureName", typeof(string), CultureInfo.CurrentCulture.Name, Format.Direction.ToString(), false));

            // Gether output results in the same way we did for input properties. However, in this case
            // out parameters are not from external objects but from the activity's variables.
            lstScrptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            lstScrptArgs.Add(new ScriptArgument("FormattedNumber", typeof(string), context, FormattedNumber, false));

            ExecuteDebug(lstScrptArgs);
        }

    }

    /// <summary>
    /// Fills a text template with Input0 and Input1 through a PowerShell script and returns
    /// FormattedString.
    /// </summary>
    public sealed class FormatString : ScriptActivity
    {
        public FormatString()
        {
            DisplayName = Activity_ResourceText.FormatString_DisplayName;
        }

        public InArgument<string> Input0
        {
            get;
            set;
        }


        public string Input0_DisplayArg { get; set; }
        public InArgument<object> Input0_Item { get; set; }
        public string Input0_ItemProp { get; set; }

        public InArgument<string> Input1
        {
            get;
            set;
        }

        public string Input1_DisplayArg { get; set; }
        public InArgument<object> Input1_Item { get; set; }
        public string Input1_ItemProp { get; set; }

        [RequiredArgument]
        public InArgument<string> Text
        {
            get;
            set;
        }

        public string Text_DisplayArg { get; set; }
        public InArgument<object> Text_Item { get; set; }
        public string Text_ItemProp { get; set; }

        public OutArgument<string> FormattedString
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

            ValidateRequiredString(metadata, Activity_ResourceText.FormatString_IP_Input0_Label, Input0_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {

            // Get the runtime value from the Text property.
            List<ScriptArgument> lstScrptArgs = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Gather activity properties in the same order they are defined in the script file by
            // creating an ScriptArgument object and adding it to our runtime parameter list.
            lstScrptArgs.Add(new ScriptArgument("Input0", Input0_ItemProp, typeof(string), Input0.Get(context), Input0.Direction.ToString(), true));
            AddLinkedOjbect("Input0", Input0_Item.Get(context));

            lstScrptArgs.Add(new ScriptArgument("Input1", Input1_ItemProp, typeof(string), Input1.Get(context), Input1.Direction.ToString(), true));
            AddLinkedOjbect("Input1", Input1_Item.Get(context));

            // Text is passed only as a value; no linked object or item property is registered for
            // it.
            lstScrptArgs.Add(new ScriptArgument("Text", typeof(string), Text.Get(context), Text.Direction.ToString(), true));

            // Gether output results in the same way we did for input properties. However, in this case
            // out parameters are not from external objects but from the activity's variables.
            lstScrptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            lstScrptArgs.Add(new ScriptArgument("FormattedString", typeof(string), context, FormattedString, false));

            ExecuteDebug(lstScrptArgs);
        }

    }
}
