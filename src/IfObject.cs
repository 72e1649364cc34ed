/*
 * Implements a workflow If step that compares a variable operand with a value operand as strings,
 * numbers or dates, and schedules the Then sequence held in IfOption only when the comparison
 * holds. CacheMetadata registers that sequence and reports design-time errors when an operand has
 * no display text, or when a numeric or date operand has text but neither an argument nor a linked
 * item. At run time Execute clears m_dicRunParameters, links each operand's item under IFVAR and
 * IFVAL, and then calls evaluateCondition. That method takes each operand from its item's property
 * when one is linked and from its typed argument otherwise. An unrecognised type or condition
 * yields false, so the Then branch is skipped.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class IfObject : ScriptActivity
    {
        /// <summary>
        /// Browsable(false) hides this from the property grid. The constructor fills it with a Then
        /// sequence, which Execute initialises and schedules when the condition holds.
        /// </summary>
        [Browsable(false)]
        public ActivityAction IfOption { get; set; }

        /// <summary>
        /// Each operand has four members for each of the string, number and date types: the typed
        /// argument, its display text, an optional linked item, and the name of the item's property
        /// to read. CacheMetadata checks for presence through the display text, while
        /// evaluateCondition reads ItemProp of the linked item if one is set and the typed argument
        /// otherwise.
        /// </summary>
        public InArgument<string> VariableString { get; set; }
        public String VariableString_DisplayArg { get; set; }
        public InArgument<Object> VariableString_Item { get; set; }
        public String VariableString_ItemProp { get; set; }

        public InArgument<string> ValueString { get; set; }
        public String ValueString_DisplayArg { get; set; }
        public InArgument<Object> ValueString_Item { get; set; }
        public String ValueString_ItemProp { get; set; }

        public InArgument<double> VariableNum { get; set; }
        public String VariableNum_DisplayArg { get; set; }
        public InArgument<Object> VariableNum_Item { get; set; }
        public String VariableNum_ItemProp { get; set; }

        public InArgument<double> ValueNum { get; set; }
        public String ValueNum_DisplayArg { get; set; }
        public InArgument<Object> ValueNum_Item { get; set; }
        public String ValueNum_ItemProp { get; set; }

        public InArgument<DateTime> VariableDate { get; set; }
        public String VariableDate_DisplayArg { get; set; }
        public InArgument<Object> VariableDate_Item { get; set; }
        public String VariableDate_ItemProp { get; set; }

        public InArgument<DateTime> ValueDate { get; set; }
        public String ValueDate_DisplayArg { get; set; }
        public InArgument<Object> ValueDate_Item { get; set; }
        public String ValueDate_ItemProp { get; set; }

        //Comparison condition.
        [RequiredArgument]
        public InArgument<string> Condition { get; set; }

        //Type of Variable and Value
        [RequiredArgument]
        public InArgument<string> Type { get; set; }	

        /// <summary>
        /// The Then branch gets a SequenceActivity handler from the start, which is what Execute's
        /// cast of IfOption.Handler expects.
        /// </summary>
        public IfObject()
        {
            this.DisplayName = Activity_ResourceText.IfObject_DisplayName;
            this.IfOption = new ActivityAction()
            {
                Handler = new SequenceActivity()
                {
                    DisplayName = ResourceText.Activities_IfObject_Then
                }
            };
        }

		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			// The delegate must be declared in metadata before the runtime lets Execute schedule
			// it with ScheduleAction.
			metadata.AddDelegate(this.IfOption);
			base.CacheMetadata(metadata);
			
			//VariableString should be null for any ActionItem type other than String.
			if((String.IsNullOrEmpty(this.VariableString_DisplayArg) || String.IsNullOrWhiteSpace(this.VariableString_DisplayArg)) &&
				(String.IsNullOrEmpty(this.VariableNum_DisplayArg) || String.IsNullOrWhiteSpace(this.VariableNum_DisplayArg)) &&
				(String.IsNullOrEmpty(this.VariableDate_DisplayArg) || String.IsNullOrWhiteSpace(this.VariableDate_DisplayArg)))
			{
				// Reported when the variable has no display text for any of the three types; blank
				// here means null, empty or whitespace only.
				metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_IfObject_VariableMissing));
			}

			// Same rule for the value side: an error is reported unless at least one of the
			// string, number or date display texts has non-whitespace content.
			if ((String.IsNullOrEmpty(this.ValueString_DisplayArg) || String.IsNullOrWhiteSpace(this.ValueString_DisplayArg)) &&
				(String.IsNullOrEmpty(this.ValueNum_DisplayArg) || String.IsNullOrWhiteSpace(this.ValueNum_DisplayArg)) &&
				(String.IsNullOrEmpty(this.ValueDate_DisplayArg) || String.IsNullOrWhiteSpace(this.ValueDate_DisplayArg)))
			{
				metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_IfObject_ValueMissing));
			}

            // This matches the text form of the Type expression, so these checks run only when
            // that text equals number exactly, with case counted.
            if (this.Type != null && this.Type.Expression.ToString().Equals("number"))
            {
                // Display text that is present while both ValueNum and ValueNum_Item are unset
                // gives an error; text with either of them set passes.
                if (!String.IsNullOrEmpty(this.ValueNum_DisplayArg) && !String.IsNullOrWhiteSpace(this.ValueNum_DisplayArg) &&
                    this.ValueNum == null && this.ValueNum_Item == null)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_IfObject_EnterNumericValue));
                }
                if (!String.IsNullOrEmpty(this.VariableNum_DisplayArg) && !String.IsNullOrWhiteSpace(this.VariableNum_DisplayArg) &&
                    this.VariableNum == null && this.VariableNum_Item == null)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_IfObject_EnterNumericVariable));
                }
            }
            // Same pair of checks for dates, using the date arguments and items.
            if (this.Type != null && this.Type.Expression.ToString().Equals("date"))
            {
                if (!String.IsNullOrEmpty(this.ValueDate_DisplayArg) && !String.IsNullOrWhiteSpace(this.ValueDate_DisplayArg) &&
                    this.ValueDate == null && this.ValueDate_Item == null)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_IfObject_EnterDateValue));
                }
                if (!String.IsNullOrEmpty(this.VariableDate_DisplayArg) && !String.IsNullOrWhiteSpace(this.VariableDate_DisplayArg) &&
                    this.VariableDate == null && this.VariableDate_Item == null)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_IfObject_EnterDateVariable));
                }
            }
		}

        /// <summary>
        /// Compares two strings according to the condition text, which must match exactly. Equals
        /// and does not equal ignore case under the current culture and treat two nulls as equal.
        /// Contains and does not contain use String.Contains, which is ordinal and case sensitive.
        /// For example, Abc equals abc is true, but Abc contains B is false. With contains, a null
        /// variable or value throws instead of returning false, and any other condition returns
        /// false.
        /// </summary>
        private bool evaluateString(string strVariable, string strValue, string strCondition)
        {
            if (strCondition.Equals("equals"))
            {
                return String.Equals(strVariable, strValue, StringComparison.CurrentCultureIgnoreCase);
            }
            else if (strCondition.Equals("does not equal"))
            {
                return !String.Equals(strVariable, strValue, StringComparison.CurrentCultureIgnoreCase);
            }
            else if (strCondition.Equals(("contains")))
            {
                return (strVariable.Contains(strValue));
            }
            else if (strCondition.Equals(("does not contain")))
            {
                return !(strVariable.Contains(strValue));
            }
            return false;
        }
        /// <summary>
        /// Uses lifted nullable comparisons. Equals is true for two nulls, does not equal is true
        /// when only one side is null, and the four ordering conditions are false whenever either
        /// side is null. For example, 5 and null give false for greater than and true for does not
        /// equal.
        /// </summary>
        private bool evaluateNumber(double? iVariable, double? iValue, string strCondition)
        {
            if (strCondition.Equals("equals"))
            {
                return iVariable == iValue;
            }
            else if (strCondition.Equals("does not equal"))
            {
                return iVariable != iValue;
            }
            else if (strCondition.Equals(("greater than")))
            {
                return iVariable > iValue && iVariable.HasValue && iValue.HasValue;
            }
            else if (strCondition.Equals(("less than")))
            {
                return iVariable < iValue && iVariable.HasValue && iValue.HasValue;
            }
            else if (strCondition.Equals(("greater than or equal to")))
            {
                return iVariable >= iValue && iVariable.HasValue && iValue.HasValue;
            }
            else if (strCondition.Equals(("less than or equal to")))
            {
                return iVariable <= iValue && iVariable.HasValue && iValue.HasValue;
            }
            return false;
        }
        /// <summary>
        /// Follows the same rules as evaluateNumber for DateTime values. Equality compares ticks,
        /// so equal times with different Kind still match, and ordering conditions return false
        /// unless both sides have a value.
        /// </summary>
        private bool evaluateDate(DateTime? dtVariable, DateTime? dtValue, string strCondition)
        {
            if (strCondition.Equals("equals"))
            {
                return dtVariable == dtValue;
            }
            else if (strCondition.Equals("does not equal"))
            {
                return dtVariable != dtValue;
            }
            else if (strCondition.Equals(("greater than")))
            {
                if (dtVariable.HasValue && dtValue.HasValue)
                {
                    return dtVariable.Value > dtValue.Value;
                }
                return false;
            }
            else if (strCondition.Equals(("less than")))
            {
                if (dtVariable.HasValue && dtValue.HasValue)
                {
                    return dtVariable.Value < dtValue.Value;
                }
                return false;
            }
            else if (strCondition.Equals(("greater than or equal to")))
            {
                if (dtVariable.HasValue && dtValue.HasValue)
                {
                    return dtVariable.Value >= dtValue.Value;
                }
                return false;
            }
            else if (strCondition.Equals(("less than or equal to")))
            {
                if (dtVariable.HasValue && dtValue.HasValue)
                {
                    return dtVariable.Value <= dtValue.Value;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Fetches the item linked under parmName from m_dicRunParameters and returns
        /// ReflectionUtil.GetPropertyValue for itemProperty. Callers first check that the key
        /// exists and that its item is not null, since the dictionary indexer throws on a missing
        /// key.
        /// </summary>
        private object getIterationValue(string parmName, string itemProperty)
        {
            object item = m_dicRunParameters[parmName];
            return ReflectionUtil.GetPropertyValue(item, itemProperty);
        }

        /// <summary>
        /// Resolves a numeric argument without a context. A literal gives its value. A Visual Basic
        /// expression has its text wrapped in square brackets, so Count becomes [Count], and is
        /// resolved through InteractiveProxy.ResolveParameterValue; the result must parse as a
        /// double under the current culture. A failed parse or any other expression kind gives
        /// null.
        /// </summary>
        private double? getArgumentValue(System.Activities.InArgument<double> arg)
        {
            var expr = arg.Expression;
            var ivValue = expr as Microsoft.VisualBasic.Activities.VisualBasicValue<double>;
            if (expr is System.Activities.Expressions.Literal<double>)
            {
                return ((System.Activities.Expressions.Literal<double>)expr).Value;
            }
            else if (expr is Microsoft.VisualBasic.Activities.VisualBasicValue<double>)
            {
                string parameterName = "[" + ivValue.ExpressionText + "]";
                double num;
                if (double.TryParse(InteractiveProxy.ResolveParameterValue(parameterName), out num))
                {
                    return num;
                }
            }
            return null;
        }
        /// <summary>
        /// Date counterpart of the numeric overload: it uses DateTime.TryParse on the resolved text
        /// and returns null when parsing fails or the expression is neither a literal nor a Visual
        /// Basic value.
        /// </summary>
        private DateTime? getArgumentValue(System.Activities.InArgument<DateTime> arg)
        {
            var expr = arg.Expression;
            var ivValue = expr as Microsoft.VisualBasic.Activities.VisualBasicValue<DateTime>;
            if (expr is System.Activities.Expressions.Literal<DateTime>)
            {
                return ((System.Activities.Expressions.Literal<DateTime>)expr).Value;
            }
            else if (expr is Microsoft.VisualBasic.Activities.VisualBasicValue<DateTime>)
            {
                string parameterName = "[" + ivValue.ExpressionText + "]";
                DateTime num;
                if (DateTime.TryParse(InteractiveProxy.ResolveParameterValue(parameterName), out num))
                {
                    return num;
                }
            }
            return null;
        }

        /// <summary>
        /// Type must be exactly string, number or date; otherwise the result is false and no
        /// message is shown. This method relies on Execute having refreshed the IFVAR and IFVAL
        /// entries of m_dicRunParameters first. A present, non-null entry makes that side come from
        /// the linked item's property, while a missing or null entry falls back to the typed
        /// argument.
        /// </summary>
        private bool evaluateCondition(NativeActivityContext context)
        {
            var sCondition = context.GetValue(this.Condition);
            var iType = context.GetValue(this.Type);

            if (iType.Equals("string"))
            {
                string sVariable = string.Empty;
                // The cast requires the item property to hold a string or null; any other type
                // throws InvalidCastException.
                if (m_dicRunParameters.ContainsKey("IFVAR") && m_dicRunParameters["IFVAR"] != null)
                    sVariable = (string)getIterationValue("IFVAR", VariableString_ItemProp);
                else
                    sVariable = context.GetValue(this.VariableString);

                string sValue = string.Empty;
                if (m_dicRunParameters.ContainsKey("IFVAL") && m_dicRunParameters["IFVAL"] != null)
                    sValue = (string)getIterationValue("IFVAL", ValueString_ItemProp);
                else
                    sValue = context.GetValue(this.ValueString);

                // Write out the IfObject to help troubleshooting
                string sMessage = this.DisplayName;
                // The second message is indented three spaces by PadLeft and joins the variable,
                // the upper-cased condition and the value with " - ", so a null string operand
                // shows as empty.
                InteractiveProxy.DisplayMessage("BLACK", sMessage);
                // Write out the IfObject to help troubleshooting
                InteractiveProxy.DisplayMessage("BLACK", "".PadLeft(3) + sVariable + " - " +
                    sCondition.ToUpper() + " - " + sValue);
                return evaluateString(sVariable, sValue, sCondition);
            }
            else if(iType.Equals("number"))
            {
                double? iVariable = null;
                // A null property gives null; other numeric types, such as an int, are converted
                // to double.
                if (m_dicRunParameters.ContainsKey("IFVAR") && m_dicRunParameters["IFVAR"] != null)
                    iVariable = IfElse.toNullableDouble(getIterationValue("IFVAR", VariableNum_ItemProp));
                else
                    iVariable = context.GetValue(this.VariableNum);

                double? iValue = null;
                if (m_dicRunParameters.ContainsKey("IFVAL") && m_dicRunParameters["IFVAL"] != null)
                    iValue = IfElse.toNullableDouble(getIterationValue("IFVAL", ValueNum_ItemProp));
                else
                    iValue = context.GetValue(this.ValueNum);

                string sMessage = this.DisplayName;
                InteractiveProxy.DisplayMessage("BLACK", sMessage);
                // Null operands are logged as the word Null; other values use double.ToString
                // under the current culture.
                string sVariable = (iVariable == null) ? "Null" : iVariable.ToString();
                string sCompareValue = (iValue == null) ? "Null" : iValue.ToString();
                // Write out the IfObject to help troubleshooting
                InteractiveProxy.DisplayMessage("BLACK", "".PadLeft(3) + sVariable.ToString()  +
                    " - " + sCondition.ToUpper() + " - " + sCompareValue.ToString());
                return evaluateNumber(iVariable, iValue, sCondition);
            }
            else if (iType.Equals("date"))
            {
                DateTime? dtVariable = null;
                // The linked item's property is unboxed with a DateTime cast, so a null or
                // non-date property throws here rather than giving a null operand.
                if (m_dicRunParameters.ContainsKey("IFVAR") && m_dicRunParameters["IFVAR"] != null)
                    dtVariable = (DateTime)getIterationValue("IFVAR", VariableDate_ItemProp);
                else
                    dtVariable = context.GetValue(this.VariableDate);
                DateTime? dtValue = null;
                // Only the value side passes through ArgumentUtil.dtSecondsHack with its display
                // text, as Execute also does for the IFVAL argument it records; the variable side
                // has no such step.
                if (m_dicRunParameters.ContainsKey("IFVAL") && m_dicRunParameters["IFVAL"] != null)
                    dtValue = (DateTime)getIterationValue("IFVAL", ValueDate_ItemProp);
                else
                    dtValue = ArgumentUtil.dtSecondsHack(context.GetValue(this.ValueDate), this.ValueDate_DisplayArg);

                string sMessage = this.DisplayName;
                InteractiveProxy.DisplayMessage("BLACK", sMessage);
                string sVariable = (dtVariable == null) ? "Null" : dtVariable.ToString();
                string sCompareValue = (dtValue == null) ? "Null" : dtValue.ToString();
                // Write out the IfObject to help troubleshooting
                InteractiveProxy.DisplayMessage("BLACK", "".PadLeft(3) + sVariable.ToString() +
                    " - " + sCondition.ToUpper() + " - " + sCompareValue.ToString());
                return evaluateDate(dtVariable, dtValue, sCondition);
            }
            else
            {
                return false;
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            // If IfOption has been cleared, the activity completes without evaluating anything.
            if (this.IfOption == null)
            {
                return;
            }

            // The cast assumes the handler is still a SequenceActivity. InitializeRuntime hands it
            // the same runtime fields this activity holds before the handler can be scheduled.
            var handler = (SequenceActivity)this.IfOption.Handler;
            handler.InitializeRuntime(this.m_policyResults, this.m_host, this.m_runspace, this.m_resultsHandler, this.m_scriptEvents, this.m_policy, this.m_imp);

            // Prep arguments for possible logging
            List<ScriptArgument> args = 
                new List<ScriptArgument>();
            // Clearing removes items linked in an earlier execution, so the IFVAR and IFVAL checks
            // in evaluateCondition see only what the calls below add.
            m_dicRunParameters.Clear();
            args.Add(new ScriptArgument("CONDITION", typeof(String), this.Condition.Get(context),
                this.Condition.Direction.ToString(), true));
            // The same exact type strings choose the branch as in evaluateCondition; any other
            // type links nothing, and the condition then evaluates to false.
            String iType = context.GetValue(this.Type);
            if (iType.Equals("string"))
            {
                args.Add(new ScriptArgument("IFVAR", this.VariableString_ItemProp, typeof(String), this.VariableString.Get(context),
                    "In", false));
                // The linked item may be null, in which case evaluateCondition treats this side as
                // unlinked and reads VariableString instead.
                this.AddLinkedOjbect("IFVAR", this.VariableString_Item.Get(context));
                args.Add(new ScriptArgument("IFVAL", this.ValueString_ItemProp, typeof(String), this.ValueString.Get(context),
                    "In", false));
                this.AddLinkedOjbect("IFVAL", this.ValueString_Item.Get(context));
            }
            else if(iType.Equals("number"))
            {
                args.Add(new ScriptArgument("IFVAR", this.VariableNum_ItemProp, typeof(double), this.VariableNum.Get(context),
                    "In", false));
                this.AddLinkedOjbect("IFVAR", this.VariableNum_Item.Get(context));
                args.Add(new ScriptArgument("IFVAL", this.ValueNum_ItemProp, typeof(double), this.ValueNum.Get(context),
                    "In", false));
                this.AddLinkedOjbect("IFVAL", this.ValueNum_Item.Get(context));
            }
            else if (iType.Equals("date"))
            {
                args.Add(new ScriptArgument("IFVAR", this.VariableDate_ItemProp, typeof(DateTime), this.VariableDate.Get(context),
                    "In", false));
                this.AddLinkedOjbect("IFVAR", this.VariableDate_Item.Get(context));
                args.Add(new ScriptArgument("IFVAL", this.ValueDate_ItemProp, typeof(DateTime), ArgumentUtil.dtSecondsHack(this.ValueDate.Get(context), this.ValueDate_DisplayArg),
                    "In", false));
                this.AddLinkedOjbect("IFVAL", this.ValueDate_Item.Get(context));
            }

			// Only a true result schedules the Then branch; there is no else path, so a false
			// result ends the activity here.
			if (evaluateCondition(context) == true)
			{
				context.ScheduleAction(this.IfOption);
			}
        }

    } // End - IfObject
}
