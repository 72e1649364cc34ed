using System;
using System.Activities;
using System.Activities.Expressions;

namespace PolicyExecutor
{
    public static class ArgumentUtil
    {
        /// <summary>
        /// True when the argument is bound to a variable or expression, whose value is known only
        /// at run time, rather than holding a literal value.
        /// </summary>
        public static bool IsInArgumentLinked<T>(InArgument arg)
        {
            return arg != null && arg.Expression != null && !(arg.Expression is Literal<T>);
        }

        /// <summary>
        /// A date stored in the workflow can lose its seconds; when the text the designer shows
        /// holds the same date and minute, its seconds are put back.
        /// </summary>
        public static DateTime dtSecondsHack(DateTime value, string displayText)
        {
            DateTime shown;
            if (!string.IsNullOrEmpty(displayText) && DateTime.TryParse(displayText, out shown)
                && shown.Date == value.Date && shown.Hour == value.Hour && shown.Minute == value.Minute)
                return shown;
            return value;
        }
    }
}
