/*
 * Decides at run time which of two child sequences a policy workflow runs, by comparing a
 * "variable" operand with a "value" operand as strings, numbers or dates. CacheMetadata registers
 * both branches and reports designer validation errors when an operand has no display text, or
 * when a number or date operand has display text but no argument or linked object behind it.
 * Execute clears the run-parameter dictionary and hands each operand's linked object to
 * AddLinkedOjbect under the names IFVAR and IFVAL. evaluateCondition then reads each operand
 * either from that linked object's property or from the typed argument, and passes both to the
 * comparison helper for the chosen type. The selected branch's SequenceActivity receives this
 * activity's runtime fields through InitializeRuntime before it is scheduled, and only that one
 * branch runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;


using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;

namespace PolicyExecutor {
    /// <summary>
    /// Workflow activity with a then branch and an else branch, whose Type argument ("string",
    /// "number" or "date") selects which set of operand members is read.
    /// </summary>
    public sealed class IfElse : ScriptActivity {
        /// <summary>
        /// Holds the branch scheduled when the condition is true; it is hidden from the property
        /// grid and edited through its own handler sequence.
        /// </summary>
        [Browsable(false)]
        public ActivityAction IfOption { get; set; }

        /// <summary>
        /// Holds the branch scheduled when the condition is false or the Type is unrecognised.
        /// </summary>
        [Browsable(false)]
        public ActivityAction ElseOption { get; set; }

        /// <summary>
        /// Each operand comes in three typed forms, each with four members: the typed argument, the
        /// text shown for it in the designer, an optional linked object, and the name of the
        /// property to read from that object.
        /// </summary>
        public InArgument<string> VariableString { get; set; }
        /// <summary>
        /// Validation checks only this display text to decide whether a string variable was given,
        /// not whether VariableString itself is set.
        /// </summary>
        public string VariableString_DisplayArg { get; set; }
        /// <summary>
        /// When this resolves to a non-null object, its VariableString_ItemProp property replaces
        /// VariableString at evaluation time.
        /// </summary>
        public InArgument<object> VariableString_Item { get; set; }
        public string VariableString_ItemProp { get; set; }

        public InArgument<string> ValueString { get; set; }
        public string ValueString_DisplayArg { get; set; }
        public InArgument<object> ValueString_Item { get; set; }
        public string ValueString_ItemProp { get; set; }

        /// <summary>
        /// Used when Type is "number"; read as a nullable double so a missing value compares as
        /// null.
        /// </summary>
        public InArgument<double> VariableNum { get; set; }
        public string VariableNum_DisplayArg { get; set; }
        public InArgument<object> VariableNum_Item { get; set; }
        public string VariableNum_ItemProp { get; set; }

        public InArgument<double> ValueNum { get; set; }
        public string ValueNum_DisplayArg { get; set; }
        public InArgument<object> ValueNum_Item { get; set; }
        public string ValueNum_ItemProp { get; set; }

        /// <summary>
        /// Used when Type is "date"; unlike ValueDate, this value is not passed through
        /// ArgumentUtil.dtSecondsHack.
        /// </summary>
        public InArgument<DateTime> VariableDate { get; set; }
        public string VariableDate_DisplayArg { get; set; }
        public InArgument<object> VariableDate_Item { get; set; }
        public string VariableDate_ItemProp { get; set; }

        public InArgument<DateTime> ValueDate { get; set; }
        public string ValueDate_DisplayArg { get; set; }
        public InArgument<object> ValueDate_Item { get; set; }
        public string ValueDate_ItemProp { get; set; }

        /// <summary>
        /// Compared against the fixed phrases in the evaluate helpers, such as "equals" or "greater
        /// than or equal to"; any other text makes the result false.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Condition { get; set; }

        /// <summary>
        /// Must be exactly "string", "number" or "date" (case-sensitive) for a comparison to run.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> Type { get; set; }

        /// <summary>
        /// Both branches start as empty SequenceActivity handlers, so the later cast of Handler to
        /// SequenceActivity in Execute succeeds unless a handler is replaced.
        /// </summary>
        public IfElse() {
            this.DisplayName = GVCommon.Activity_ResourceText.IfElse_DisplayName;

            IfOption = new ActivityAction {
                Handler = new SequenceActivity() { DisplayName = GVCommon.ResourceText.Activities_IfElse_Then }
            };
            ElseOption = new ActivityAction {
                Handler = new SequenceActivity() { DisplayName = GVCommon.ResourceText.Activities_IfElse_Else }
            };
        }

        /// <summary>
        /// Both delegates must be declared here for context.ScheduleAction to accept them at run
        /// time.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            metadata.AddDelegate(IfOption);
            metadata.AddDelegate(ElseOption);

            base.CacheMetadata(metadata);

            // Reports "variable missing" only when all three variable display texts are null,
            // empty or whitespace; any single one filled in passes.
            if (string.IsNullOrEmpty(VariableString_DisplayArg) || string.IsNullOrWhiteSpace(VariableString_DisplayArg))
            {
                if (string.IsNullOrEmpty(VariableNum_DisplayArg) || string.IsNullOrWhiteSpace(VariableNum_DisplayArg))
                {
                    if (string.IsNullOrEmpty(VariableDate_DisplayArg) || string.IsNullOrWhiteSpace(VariableDate_DisplayArg))
                    {
                        metadata.AddValidationError(new System.Activities.Validation.ValidationError(GVCommon.ResourceText.Activities_IfElse_VariableMissing));
                    }
                }
            }

            // Same rule for the value operand: one non-blank display text among string, number and
            // date is enough.
            if (string.IsNullOrEmpty(ValueString_DisplayArg) || string.IsNullOrWhiteSpace(ValueString_DisplayArg))
            {
                if (string.IsNullOrEmpty(ValueNum_DisplayArg) || string.IsNullOrWhiteSpace(ValueNum_DisplayArg))
                {
                    if (string.IsNullOrEmpty(ValueDate_DisplayArg) || string.IsNullOrWhiteSpace(ValueDate_DisplayArg))
                    {
                        metadata.AddValidationError(new System.Activities.Validation.ValidationError(GVCommon.ResourceText.Activities_IfElse_ValueMissing));
                    }
                }
            }

            //error check
            if (Type != null && "number".Equals(Type.Expression.ToString()))
            {
                // Catches display text that names a number without an argument or linked object
                // behind it, e.g. ValueNum_DisplayArg "5" with ValueNum and ValueNum_Item both
                // null.
                if (!string.IsNullOrEmpty(ValueNum_DisplayArg) && !string.IsNullOrWhiteSpace(ValueNum_DisplayArg) && ValueNum == null && ValueNum_Item == null)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(GVCommon.ResourceText.Activities_IfElse_EnterNumericValue));
                }
                if (!string.IsNullOrEmpty(VariableNum_DisplayArg) && !string.IsNullOrWhiteSpace(VariableNum_DisplayArg) && VariableNum == null && VariableNum_Item == null)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(GVCommon.ResourceText.Activities_IfElse_EnterNumericVariable));
                }
            }

            // The date checks mirror the number checks; for the string type, no such check is
            // made.
            if (Type != null && "date".Equals(Type.Expression.ToString()))
            {
                if (!string.IsNullOrEmpty(ValueDate_DisplayArg) && !string.IsNullOrWhiteSpace(ValueDate_DisplayArg) && ValueDate == null && ValueDate_Item == null)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(GVCommon.ResourceText.Activities_IfElse_EnterDateValue));
                }
                if (!string.IsNullOrEmpty(VariableDate_DisplayArg) && !string.IsNullOrWhiteSpace(VariableDate_DisplayArg) && VariableDate == null && VariableDate_Item == null)
                {
                    metadata.AddValidationError(new System.Activities.Validation.ValidationError(GVCommon.ResourceText.Activities_IfElse_EnterDateVariable));
                }
            }
        }

        /// <summary>
        /// A null or empty variable gives false for every condition, including "does not equal" and
        /// "does not contain".
        /// </summary>
        private bool evaluateString(string strVariable, string strValue, string strCondition) {
            if (string.IsNullOrEmpty(strVariable)) {
                return false;
            }

            if ("equals".Equals(strCondition)) {
                // Equality ignores case under the current culture, so "Abc" equals "aBC".
                return strVariable.Equals(strValue, StringComparison.CurrentCultureIgnoreCase);
            } else if ("does not equal".Equals(strCondition)) {
                return (!strVariable.Equals(strValue, StringComparison.CurrentCultureIgnoreCase));
            } else if ("contains".Equals(strCondition)) {
                // Contains is an ordinal, case-sensitive search, so "Abc" does not contain "abc"
                // even though the two strings are "equal" above.
                return strVariable.Contains(strValue);
            }
            else if ("does not contain".Equals(strCondition)) {
                return !strVariable.Contains(strValue);
            }

            return false;
        }

        /// <summary>
        /// Uses lifted nullable operators: two nulls are equal, null versus 5 gives "equals" false
        /// and "does not equal" true, and every ordering test with a null gives false.
        /// </summary>
        private bool evaluateNumber(double? iVariable, double? iValue, string strCondition)
        {
            if ("equals".Equals(strCondition)) {
                return (iVariable == iValue);
            } else if ("does not equal".Equals(strCondition)) {
                return (iVariable != iValue);
            }
            else if ("greater than".Equals(strCondition)) {
                return (iVariable > iValue);
            } else if ("less than".Equals(strCondition)) {
                return (iVariable < iValue);
            }
            else if ("greater than or equal to".Equals(strCondition)) {
                return (iVariable >= iValue);
            }
            else if ("less than or equal to".Equals(strCondition)) {
                return (iVariable <= iValue);
            }

            return false;
        }

        /// <summary>
        /// Equality follows nullable rules (two nulls are equal) and compares DateTime ticks only;
        /// the explicit null checks make every ordering test with a missing date false.
        /// </summary>
        private bool evaluateDate(DateTime? dtVariable, DateTime? dtValue, string strCondition) {
            if ("equals".Equals(strCondition)){
                return (dtVariable == dtValue);
            }
            else if ("does not equal".Equals(strCondition)){
                return (dtVariable != dtValue);
            }
            else if ("greater than".Equals(strCondition)){
                if (dtVariable == null || dtValue == null) {
                    return false;
                }
                return (dtVariable > dtValue);
            }
            else if ("less than".Equals(strCondition)){
                if (dtVariable == null || dtValue == null){
                    return false;
                }
                return (dtVariable < dtValue);
            }
            else if ("greater than or equal to".Equals(strCondition)){
                if (dtVariable == null || dtValue == null){
                    return false;
                }
                return (dtVariable >= dtValue);
            }
            else if ("less than or equal to".Equals(strCondition)){
                if (dtVariable == null || dtValue == null){
                    return false;
                }
                return (dtVariable <= dtValue);
            }

            return false;
        }

        /// <summary>
        /// The caller must first confirm that parmName is in m_dicRunParameters, because the
        /// indexer throws for a missing key; the linked object and property name then go to
        /// ReflectionUtil.GetPropertyValue.
        /// </summary>
        private object getIterationValue(string parmName, string itemProperty) {
            var runParameters = m_dicRunParameters[parmName];
            return ReflectionUtil.GetPropertyValue(runParameters, itemProperty);
        }

        internal static double? toNullableDouble(object value) {
            if (value is PSObject) {
                value = ((PSObject)value).BaseObject;
            }
            if (value == null) {
                return null;
            }
            return Convert.ToDouble(value);
        }

        /// <summary>
        /// A literal returns its value directly; a Visual Basic expression is bracketed, e.g. "x"
        /// becomes "[x]", resolved through InteractiveProxy.ResolveParameterValue, and parsed,
        /// giving null if parsing fails; any other expression kind gives null.
        /// </summary>
        private double? getArgumentValue(InArgument<double> arg) {
            var data = arg.Expression;
            var vbv = data as Microsoft.VisualBasic.Activities.VisualBasicValue<double>;

            if (data is Literal<double>) {
                return (((Literal<double>)data).Value);
            }
            if (data is Microsoft.VisualBasic.Activities.VisualBasicValue<double>) {
                var exp = "[" + vbv.ExpressionText + "]";
                double result;
                if (double.TryParse(InteractiveProxy.ResolveParameterValue(exp), out result)) {
                    return result;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Same resolution as the double overload, with DateTime.TryParse applied to the resolved
        /// text.
        /// </summary>
        private DateTime? getArgumentValue(InArgument<DateTime> arg) {
            var data = arg.Expression;
            var vbv = data as Microsoft.VisualBasic.Activities.VisualBasicValue<DateTime>;

            if (data is Literal<DateTime>) {
                return (((Literal<DateTime>)data).Value);
            }
            if (data is Microsoft.VisualBasic.Activities.VisualBasicValue<DateTime>) {
                var exp = "[" + vbv.ExpressionText + "]";
                DateTime result;
                if (DateTime.TryParse(InteractiveProxy.ResolveParameterValue(exp), out result)) {
                    return result;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// A linked object under IFVAR or IFVAL takes precedence over the typed argument. Its
        /// property value is cast straight to the type in use (a number is converted), so a property
        /// of a different type throws InvalidCastException. A Type other than the three names gives false, and a null
        /// Type throws.
        /// </summary>
        private bool evaluateCondition(NativeActivityContext context) {
            string strCondition = context.GetValue(this.Condition);
            string strType = context.GetValue(this.Type);

            // Type matching is exact and case-sensitive, so "String" falls through to false.
            if (strType.Equals("string")) {
                string strVariable = string.Empty;
                // A key that is present but holds null falls back to the typed argument, the same
                // as a missing key.
                if (m_dicRunParameters.ContainsKey("IFVAR") && m_dicRunParameters["IFVAR"] != null) {
                    // A null property value stays null here and then makes evaluateString return
                    // false.
                    strVariable = (string)getIterationValue("IFVAR", VariableString_ItemProp);
                } else {
                    strVariable = context.GetValue(VariableString);
                }

                string strValue = string.Empty;
                if (m_dicRunParameters.ContainsKey("IFVAL") && m_dicRunParameters["IFVAL"] != null) {
                    strValue = (string)getIterationValue("IFVAL", ValueString_ItemProp);
                } else {
                    strValue = context.GetValue(ValueString);
                }

                InteractiveProxy.DisplayMessage("BLACK", this.DisplayName);
                // Traces the comparison with a three-space indent, e.g. "   abc - CONTAINS - b"; a
                // null operand prints as empty text.
                InteractiveProxy.DisplayMessage("BLACK", "".PadLeft(3) + strVariable + " - " + strCondition.ToUpper() + " - " + strValue);
                return evaluateString(strVariable, strValue, strCondition);
            }
            else if (strType.Equals("number")) {
                double? iVariable = default(double?);
                if (m_dicRunParameters.ContainsKey("IFVAR") && m_dicRunParameters["IFVAR"] != null) {
                    // Any numeric property value is converted to double; a null property value
                    // gives null.
                    iVariable = toNullableDouble(getIterationValue("IFVAR", VariableNum_ItemProp));
                } else {
                    iVariable = context.GetValue(VariableNum);
                }

                double? iValue = default(double?);

                if (m_dicRunParameters.ContainsKey("IFVAL") && m_dicRunParameters["IFVAL"] != null) {
                    iValue = toNullableDouble(getIterationValue("IFVAL", ValueNum_ItemProp));
                } else {
                    iValue = context.GetValue(ValueNum);
                }
                InteractiveProxy.DisplayMessage("BLACK", this.DisplayName);
                // Nulls print as "Null", e.g. "   5 - GREATER THAN - Null", which then evaluates
                // to false.
                string strVariable_dn = (iVariable==null) ? "Null" : iVariable.ToString();
                string strValue_dn = (iValue==null) ? "Null" : iValue.ToString();
                InteractiveProxy.DisplayMessage("BLACK", "".PadLeft(3) + strVariable_dn.ToString() + " - " + strCondition.ToUpper() + " - " + strValue_dn.ToString());
                return evaluateNumber(iVariable, iValue, strCondition);
            }
            else if (strType.Equals("date")) {
                DateTime? dtVariable = default(DateTime?);
                if (m_dicRunParameters.ContainsKey("IFVAR") && m_dicRunParameters["IFVAR"] != null) {
                    // Unlike the number branch, a null property value cannot become a null date
                    // here, because unboxing null into DateTime throws.
                    dtVariable = (DateTime)getIterationValue("IFVAR", VariableDate_ItemProp);
                } else {
                    dtVariable = context.GetValue(VariableDate);
                }

                DateTime? dtValue = default(DateTime?);
                if (m_dicRunParameters.ContainsKey("IFVAL") && m_dicRunParameters["IFVAL"] != null) {
                    dtValue = (DateTime)getIterationValue("IFVAL", ValueDate_ItemProp);
                } else {
                    // Only the typed value argument is passed, together with its display text, to
                    // ArgumentUtil.dtSecondsHack; Execute applies the same call when it records
                    // IFVAL.
                    dtValue = ArgumentUtil.dtSecondsHack(context.GetValue(ValueDate), this.ValueDate_DisplayArg);
                }

                InteractiveProxy.DisplayMessage("BLACK", this.DisplayName);
                string strVariable_dn = (dtVariable == null) ? "Null" : dtVariable.ToString();
                string strValue_dn = (dtValue == null) ? "Null" : dtValue.ToString();
                InteractiveProxy.DisplayMessage("BLACK", "".PadLeft(3) + strVariable_dn.ToString() + " - " + strCondition.ToUpper() + " - " + strValue_dn.ToString());
                return evaluateDate(dtVariable, dtValue, strCondition);
            }

            return false;
        }


        /// <summary>
        /// Order matters: the dictionary is cleared and the linked objects are passed on before
        /// evaluateCondition looks up IFVAR and IFVAL.
        /// </summary>
        protected override void Execute(NativeActivityContext context) {
            // With no then-branch, nothing is scheduled and the activity completes without
            // evaluating the condition.
            if (IfOption == null) return;

            //create parameter list for child scripts
            List<ScriptArgument> colParameters = new List<ScriptArgument>();

            // Clearing first keeps IFVAR and IFVAL entries from an earlier execution of this
            // instance from being read by evaluateCondition.
            m_dicRunParameters.Clear();
            colParameters.Add(new ScriptArgument("CONDITION", typeof(string), Condition.Get(context), Condition.Direction.ToString(), true));
            string strType = context.GetValue(this.Type);
            // A null Type throws here, before evaluateCondition reads it again.
            if (strType.Equals("string")) {
                colParameters.Add(new ScriptArgument("IFVAR", this.VariableString_ItemProp, typeof(string), VariableString.Get(context), "In", false));
                this.AddLinkedOjbect("IFVAR", VariableString_Item.Get(context));

                colParameters.Add(new ScriptArgument("IFVAL", this.ValueString_ItemProp, typeof(string), ValueString.Get(context), "In", false));
                this.AddLinkedOjbect("IFVAL", ValueString_Item.Get(context));
            }
            else if (strType.Equals("number")) {
                colParameters.Add(new ScriptArgument("IFVAR", this.VariableNum_ItemProp, typeof(double), VariableNum.Get(context), "In", false));
                this.AddLinkedOjbect("IFVAR", VariableNum_Item.Get(context));

                colParameters.Add(new ScriptArgument("IFVAL", this.ValueNum_ItemProp, typeof(double), ValueNum.Get(context), "In", false));
                this.AddLinkedOjbect("IFVAL", ValueNum_Item.Get(context));
            }
            else if (strType.Equals("date")) {
                colParameters.Add(new ScriptArgument("IFVAR", this.VariableDate_ItemProp, typeof(DateTime), VariableDate.Get(context), "In", false));
                this.AddLinkedOjbect("IFVAR", VariableDate_Item.Get(context));

                // The date value passes through ArgumentUtil.dtSecondsHack here as it does in
                // evaluateCondition, while the date variable does not.
                colParameters.Add(new ScriptArgument("IFVAL", this.ValueDate_ItemProp, typeof(DateTime), ArgumentUtil.dtSecondsHack(ValueDate.Get(context), this.ValueDate_DisplayArg), "In", false));
                this.AddLinkedOjbect("IFVAL", ValueDate_Item.Get(context));
            }

            colParameters.Add(new ScriptArgument("IFOBJ", typeof(string), string.Empty, "In", false));
            colParameters.Add(new ScriptArgument("ELSEOBJ", typeof(string), string.Empty, "In", false));

            // The chosen handler receives this activity's results, host, runspace, handlers,
            // policy and m_imp, so it runs against the same runtime state; only one branch is
            // scheduled per execution.
            if (evaluateCondition(context))  {
                ((SequenceActivity)IfOption.Handler).InitializeRuntime(this.m_policyResults, this.m_host, this.m_runspace, this.m_resultsHandler, this.m_scriptEvents, this.m_policy, this.m_imp);
                context.ScheduleAction(IfOption); //run "TRUE"

            } else {
                ((SequenceActivity)ElseOption.Handler).InitializeRuntime(this.m_policyResults, this.m_host, this.m_runspace, this.m_resultsHandler, this.m_scriptEvents, this.m_policy, this.m_imp);
                context.ScheduleAction(ElseOption); //run "FALSE"
            }
        }

    }


}
