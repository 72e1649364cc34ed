using GVCommon;
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;


namespace PolicyExecutor
{
    /// <summary>
    /// Adds to or subtracts from a date, or compares two dates, in a PowerShell script; Operation
    /// chooses which, and Output chooses whether DateResult or NumberResult is filled.
    /// </summary>
    public sealed class DateArithmetic : ScriptActivity
    {
        public DateArithmetic()
        {
            DisplayName = Activity_ResourceText.DateArithmetic_DisplayName;
            // Both flags start false, so by default the first date is taken from Date0 and the
            // second operand is a date.
            Now = false;
            Days = false;
        }

        // Define an activity input argument of type string
        public InArgument<DateTime> Date0
        {
            get;
            set;
        }

        public string Date0_DisplayArg { get; set; }
        public InArgument<object> Date0_Item { get; set; }
        public string Date0_ItemProp { get; set; }


        public InArgument<DateTime> Date1
        {
            get;
            set;
        }

        public string Date1_DisplayArg { get; set; }
        public InArgument<object> Date1_Item { get; set; }
        public string Date1_ItemProp { get; set; }

        // Used only when the second operand is a number, i.e. for dateadd -30 days.
        public InArgument<double> Date1_Number
        {
            get;
            set;
        }

        public string Date1_Number_DisplayArg { get; set; }
        public InArgument<object> Date1_Number_Item { get; set; }
        public string Date1_Number_ItemProp { get; set; }

        [RequiredArgument]
        public InArgument<string> Operation
        {
            get;
            set;
        }

        [RequiredArgument]
        public InArgument<string> Output
        {
            get;
            set;
        }

        // If this is used, Date0 is no longer used as input
        public InArgument<bool> Now
        {
            get;
            set;
        }
        public InArgument<bool> Days
        {
            get;
            set;
        }

        public OutArgument<DateTime> DateResult
        {
            get;
            set;
        }


        public OutArgument<double> NumberResult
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
            var now = Now.Expression as Literal<bool>;
            // Literal values of Now and Days are read at design time to decide which fields must
            // be validated; when they are bound to other expressions that check is skipped.
            var days = Days.Expression as Literal<bool>;
            // With Now set, the script uses the current time in place of Date0, so Date0 can be
            // left empty.
            if (now != null && !now.Value)
            {
                ValidateRequiredDate(metadata, Activity_ResourceText.DateArithmetic_IP_Date0_Label, Date0_DisplayArg, Date0);
            }
            // With Days set, the second operand is a number, as in adding -30 days, so
            // Date1_Number is checked in place of Date1.
            if (days != null && days.Value)
                ValidateRequiredNumber(metadata, Activity_ResourceText.DateArithmetic_IP_Date1_Label, Date1_Number_DisplayArg, Date1_Number);
            else if (days != null)
                ValidateRequiredDate(metadata, Activity_ResourceText.DateArithmetic_IP_Date1_Label, Date1_DisplayArg, Date1);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // Get the runtime value from the Text property.
            List<ScriptArgument> lstScrptArgs = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Gather activity properties in the same order they are defined in the script file by
            // creating an ScriptArgument object and adding it to our runtime parameter list.
            lstScrptArgs.Add(new ScriptArgument("Date0", Date0_ItemProp, typeof(DateTime), Date0.Get(context), Date0.Direction.ToString(), true));
            AddLinkedOjbect("Date0", Date0_Item.Get(context));

            // Date1 and Date1_Number are both always passed, whichever one is in use; the script
            // relies on the Days flag to pick between them.
            DateTime date1 = Date1.Get(context);
            lstScrptArgs.Add(new ScriptArgument("Date1", Date1_ItemProp, typeof(DateTime), date1, Date1.Direction.ToString(), true));
            AddLinkedOjbect("Date1", Date1_Item.Get(context));

            double date1num = Date1_Number.Get(context);
            // This argument is given Date1_Number_ItemProp as its property name.
            lstScrptArgs.Add(new ScriptArgument("Date1_Number", Date1_Number_ItemProp, typeof(double), date1num, Date1_Number.Direction.ToString(), true));
            AddLinkedOjbect("Date1_Number", Date1_Number_Item.Get(context));

            lstScrptArgs.Add(new ScriptArgument("Operation", typeof(string), Operation.Get(context), Operation.Direction.ToString(), false)); 
            lstScrptArgs.Add(new ScriptArgument("Output", typeof(string), Output.Get(context), Output.Direction.ToString(), true));
            // The flags are declared as string arguments although the value passed is a bool.
            lstScrptArgs.Add(new ScriptArgument("Now", typeof(string), Now.Get(context), Now.Direction.ToString(), true));
            lstScrptArgs.Add(new ScriptArgument("Days", typeof(string), Days.Get(context), Days.Direction.ToString(), true));

            // Gether output results in the same way we did for input properties. However, in this case
            // out parameters are not from external objects but from the activity's variables.
            lstScrptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            lstScrptArgs.Add(new ScriptArgument("NumberResult", typeof(double), context, NumberResult, false));
            // Both result slots are always bound; only the one that fits Output is expected to
            // receive a value.
            lstScrptArgs.Add(new ScriptArgument("DateResult", typeof(DateTime), context, DateResult, false));

            ExecuteDebug(lstScrptArgs);
        }

    }
}
