/*
 * Describes one named argument passed between a workflow activity and a script: its type, its
 * direction, a required flag, and either a plain Value or a bound workflow Argument together with
 * the context it is read in. Value-based constructors store Value. Arg-based constructors store
 * the Argument and its ActivityContext so SetResult can write back later. Most constructors attach
 * a ResultFormatterDynamic named after the argument when the direction is Out or InOut, while two
 * store a caller-supplied formatter instead. SetResult keeps the raw value in Result, converts it
 * to the Argument's declared type, sets it through the saved context, and hands it to the
 * formatter.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using GVCommon;
using System.Management.Automation;
using System.Collections;
using System.Globalization;
using PolicyExecutor;

namespace PolicyExecutor
{
    public class ScriptArgument
    {
        private const string MODULE = "ScriptArgument";

        //If Type is List<ScriptArgumentMember> Value should be a List of ScriptArgumentMemebers with Value filled in for each member
        public Object               Value;        

        /// <summary>
        /// Stays null for In arguments built by the value or Arg constructors; ResultsToText and
        /// GetFormatter return or use it as is.
        /// </summary>
        public IResultsFormatter      m_rf;

        #region Properties
        public string                           Name { get; set; }
        public string                           Label { get; set; }
        public string                           Description { get; set; }
        public System.Type                      type { get; set; }
        /// <summary>
        /// Holds an ArgumentDirection name such as In, Out or InOut; the constructors compare it
        /// against ArgumentDirection.ToString(), so any other spelling never gets a formatter.
        /// </summary>
        public string                           Direction { get; set; }
        public bool                             IsRequired { get; set; }
        public string                           ForEachLinkedObject { get; set; }
        public string                           LinkedPropertyName { get; set; }
        public List<ScriptArgumentMember>       Members { get; set; }
        public object                           Result { get; set; }
        public System.Activities.Argument       Arg { get; set; }
        public System.Activities.ActivityContext context { get; set; }
        /// <summary>
        /// Starts as true; only the constructors taking bShowValue change it, and the activities
        /// pass false for the password and for IsVistaOrAbove.
        /// </summary>
        public bool                             ShowValue = true;
        public bool                             Hidden { get; set; }
        public List<String>                     OutputElements { get; set; }
        #endregion

        public ScriptArgument()
        {

        }

        //Normal Val
        public ScriptArgument(string strName, string strLinkedPropertyName, System.Type tType, object objValue, string strDirection, bool bIsRequired = false)
        {
            Name = strName;
            type = tType;
            Direction = strDirection;
            IsRequired = bIsRequired;
            Value = objValue;
            LinkedPropertyName = strLinkedPropertyName;

            // Equals is called on Direction, so a null direction string throws
            // NullReferenceException here. "In" gets no formatter, while "Out" or "InOut" get one
            // named after the argument.
            if (Direction.Equals(System.Activities.ArgumentDirection.Out.ToString()) || Direction.Equals(System.Activities.ArgumentDirection.InOut.ToString()))
            {
                m_rf = new PolicyExecutionEngine.PolicyExecutor.ResultFormatters.ResultFormatterDynamic(strName);
            }
        }

        public ScriptArgument(string strName, string strLinkedPropertyName, System.Type tType , object objValue , string strDirection, bool bIsRequired, bool bShowValue)
        {
            Name = strName;
            type = tType;
            Direction = strDirection;
            IsRequired = bIsRequired;
            Value = objValue;
            LinkedPropertyName = strLinkedPropertyName;
            // Identical to the constructor above except that ShowValue is set from the caller.
            ShowValue = bShowValue;

            if (Direction.Equals(System.Activities.ArgumentDirection.Out.ToString()) || Direction.Equals(System.Activities.ArgumentDirection.InOut.ToString()))
            {
                m_rf = new PolicyExecutionEngine.PolicyExecutor.ResultFormatters.ResultFormatterDynamic(strName);
            }
        }
        public ScriptArgument(string strName, string strLinkedPropertyName, System.Type tType,object objValue , string strDirection , bool bIsRequired, IResultsFormatter rf)
        {
            Name = strName;
            type = tType;
            Direction = strDirection;
            IsRequired = bIsRequired;
            Value = objValue;
            LinkedPropertyName = strLinkedPropertyName;

            if (Direction.Equals(System.Activities.ArgumentDirection.Out.ToString()) || Direction.Equals(System.Activities.ArgumentDirection.InOut.ToString()))
            {
                m_rf = new PolicyExecutionEngine.PolicyExecutor.ResultFormatters.ResultFormatterDynamic(strName);
            }
        }

        /// <summary>
        /// Used for plain inputs with no linked property, such as FilterType; LinkedPropertyName
        /// stays null.
        /// </summary>
        public ScriptArgument(string strName, System.Type tType, object objValue, string strDirection, bool bIsRequired)
        {
            Name = strName;
            type = tType;
            Direction = strDirection;
            IsRequired = bIsRequired;
            Value = objValue;
            if (Direction.Equals(System.Activities.ArgumentDirection.Out.ToString()) || Direction.Equals(System.Activities.ArgumentDirection.InOut.ToString()))
            {
                m_rf = new PolicyExecutionEngine.PolicyExecutor.ResultFormatters.ResultFormatterDynamic(strName);
            }
        }

        public ScriptArgument(string strName, System.Type tType, object objValue, string strDirection, bool bIsRequired, bool bShowValue)
        {
            Name = strName;
            type = tType;
            Direction = strDirection;
            IsRequired = bIsRequired;
            Value = objValue;
            // Used for IsVistaOrAbove with ShowValue false.
            ShowValue = bShowValue;
            if (Direction.Equals(System.Activities.ArgumentDirection.Out.ToString()) || Direction.Equals(System.Activities.ArgumentDirection.InOut.ToString()))
            {
                m_rf = new PolicyExecutionEngine.PolicyExecutor.ResultFormatters.ResultFormatterDynamic(strName);
            }
        }

        //For Dynamic
        public ScriptArgument(string strName, System.Type tType, object objValue, string strDirection, bool bIsRequired, IResultsFormatter rf, string label = "", string description="",bool hidden = false)
        {
            Name = strName;
            Label = label;
            Description = description;
            type = tType;
            Direction = strDirection;
            IsRequired = bIsRequired;
            Value = objValue;
            // The caller's formatter is kept whatever the direction, even when it is null; no
            // ResultFormatterDynamic is created in this constructor.
            m_rf = rf;
            Hidden = hidden;
        }

        //Normal Val with list of ScriptArgs
        public ScriptArgument(string strName, System.Type tType, object objValue, string strDirection, bool bIsRequired, List<ScriptArgumentMember> lMembers, string description="")
        {
            Name = strName;
            Description = description;
            type = tType;
            Direction = strDirection;
            IsRequired = bIsRequired;
            Value = objValue;
            // Members keeps the caller's list reference rather than a copy.
            Members = lMembers;
            if (Direction.Equals(System.Activities.ArgumentDirection.Out.ToString()) || Direction.Equals(System.Activities.ArgumentDirection.InOut.ToString()))
            {
                m_rf = new PolicyExecutionEngine.PolicyExecutor.ResultFormatters.ResultFormatterDynamic(strName);
            }
        }

        #region Constructor Version with Arg
        /// <summary>
        /// Arg-based constructor: Direction is read from the Argument, so an OutArgument yields
        /// "Out" and gets a formatter. The Value field stays null; returned data lands in Result
        /// via SetResult.
        /// </summary>
        public ScriptArgument(string strName, System.Type tType, ActivityContext cntxt, Argument arg, bool bIsRequired = false)
        {
            Name = strName;
            type = tType;
            Direction = arg.Direction.ToString();
            IsRequired = bIsRequired;
            context = cntxt;
            Arg = arg;
            if ((arg.Direction == ArgumentDirection.InOut) || (arg.Direction == ArgumentDirection.Out))
            {
                m_rf = new PolicyExecutionEngine.PolicyExecutor.ResultFormatters.ResultFormatterDynamic(strName);
            }
        }

        public ScriptArgument(string strName, System.Type tType, NativeActivityContext cntxt, Argument arg, bool bIsRequired, List<String> lOutElements)
        {
            Name = strName;
            type = tType;
            Direction = arg.Direction.ToString();
            IsRequired = bIsRequired;
            context = cntxt;
            Arg = arg;
            // OutputElements keeps the caller's list reference.
            OutputElements = lOutElements;
            if ((arg.Direction == ArgumentDirection.InOut) || (arg.Direction == ArgumentDirection.Out))
            {
                m_rf = new PolicyExecutionEngine.PolicyExecutor.ResultFormatters.ResultFormatterDynamic(strName);
            }
        }

        /// <summary>
        /// Keeps the given formatter and creates none, even for Out or InOut arguments.
        /// </summary>
        public ScriptArgument(string strName, System.Type tType , NativeActivityContext cntxt , Argument arg , bool bIsRequired, IResultsFormatter rf)
        {
            Name = strName;
            type = tType;
            Direction = arg.Direction.ToString();
            IsRequired = bIsRequired;
            context = cntxt;
            Arg = arg;
            m_rf = rf;
        }
        #endregion Constructor Version with Arg

        #region public methods
        /// <summary>
        /// The parameter named Value hides the field of the same name, so the field is left
        /// unchanged and the raw input is kept in Result.
        /// </summary>
        public void SetResult(object Value)
        {
            Result = Value;

            // Value-based arguments have no Arg, so only Result is recorded for them.
            if (Arg == null)
            {
                return;
            }

            // Dispatch is on the Argument's declared type. For numeric and bool types a PSObject
            // wrapper is unwrapped to its BaseObject and Convert does the conversion: the string
            // "42" becomes 42 for an int, null becomes 0 or false, and non-numeric text throws
            // FormatException.
            if (Arg.ArgumentType == typeof(double))
            {
                if (Value is PSObject)
                {
                    Value = ((PSObject)Value).BaseObject;
                }
                Arg.Set(context, Convert.ToDouble(Value));
                if (m_rf != null)
                {
                    // The formatter receives the unwrapped value, not the converted one.
                    m_rf.SetValue( Value);
                }
            }
            else if (Arg.ArgumentType == typeof(int))
            {
                if (Value is PSObject)
                {
                    Value = ((PSObject)Value).BaseObject;
                }
                Arg.Set(context, Convert.ToInt32(Value));
                if (m_rf != null)
                {
                    m_rf.SetValue(Value);
                }
            }
            else if (Arg.ArgumentType == typeof(bool))
            {
                if (Value is PSObject)
                {
                    Value = ((PSObject)Value).BaseObject;
                }
                Arg.Set(context, Convert.ToBoolean(Value));
                if (m_rf != null)
                {
                    m_rf.SetValue(Value);
                }
            }
            else if (Arg.ArgumentType == typeof(long))
            {
                if (Value is PSObject)
                {
                    Value = ((PSObject)Value).BaseObject;
                }
                Arg.Set(context, Convert.ToInt64(Value));
                if (m_rf != null)
                {
                    m_rf.SetValue(Value);
                }
            }
            else if (Arg.ArgumentType == typeof(DateTime))
            {
                if (Value is PSObject)
                {
                     Value = ((PSObject)Value).BaseObject;
                }
                CultureHelper cultureHelper = new CultureHelper();
                cultureHelper.SetCultureToEnUsForCurrentThread();
                DateTime dtReturn = DateTime.MinValue ;
                if (Value is string )
                {
                    string[] dateFormats = { "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy HH:mm:ss", "M/d/yyyy h:mm:ss" };

                    // The day-first patterns use the 24-hour clock. The US pattern uses h with no
                    // AM/PM marker, so its hours above 12 are left to the fallback parse.
                    var isValidDate = DateTime.TryParseExact(Value as string, dateFormats, CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out dtReturn);
                    // Exact patterns are tried in array order. Text they all reject goes to
                    // Convert.ToDateTime, which throws FormatException for text it cannot read.
                    if (!isValidDate)
                    {
                        dtReturn = Convert.ToDateTime(Value, CultureInfo.CurrentCulture);
                    }
                   
                }
                else
                {
                    // Non-string values are unboxed directly, so anything other than a DateTime
                    // throws InvalidCastException, and null throws NullReferenceException.
                    dtReturn = (DateTime)Value;
                }
                Arg.Set(context, dtReturn);
                if (m_rf!= null)
                {
                    m_rf.SetValue(Value);
                }
            }
            else if (Arg.ArgumentType == typeof(string))
            {
                // Convert.ToString gives an empty string for null; the formatter still receives
                // the original object, not the string.
                Arg.Set(context, Convert.ToString(Value));
                if (m_rf != null)
                {
                    m_rf.SetValue( Value);
                }
            }
            else if (Arg.ArgumentType == typeof(IEnumerable<object>))
            {
                //hnndle correctly when Value is a single Pscustoem and not a Collection
                // A list in the child PowerShell's Hashtable output arrives as an ArrayList.
                if ((Value is PSObject ? ((PSObject)Value).BaseObject : Value) is ArrayList list) Value = list.ToArray();
                // After the ArrayList step, an object[] passes this test, as does any IEnumerable
                // of reference types such as List<object>. A string is not an IEnumerable<object>,
                // so it falls through to the single-element wrap.
                if (Value is IEnumerable<object>)
                {
                    Arg.Set(context, Value);
                    if (m_rf != null)
                    {
                        m_rf.SetValue(Value);
                    }
                }
                else if (Value is PSObject && ((PSObject)Value).BaseObject is Hashtable)
                {
                    // A Hashtable inside a PSObject contributes only its values, in the table's
                    // own enumeration order; keys are dropped, so a two-entry table gives a
                    // two-element array.
                    object[] oArray = new object[((Hashtable)((PSObject)Value).BaseObject).Values.Count];
                    ((Hashtable)((PSObject)Value).BaseObject).Values.CopyTo(oArray, 0);
                    Arg.Set(context, oArray);
                    if (m_rf != null)
                    {
                        m_rf.SetValue(oArray);
                    }
                }
                else
                {
                    // Anything else, null included, becomes a one-element array, so this branch
                    // never sets a null collection.
                    Arg.Set(context, new object[] { Value });
                    if (m_rf != null)
                    {
                        m_rf.SetValue(new object[] { Value });
                    }
                }
            }
            else if (Arg.ArgumentType == typeof(object))
            {
                // Passed through unchanged, including a PSObject wrapper.
                Arg.Set(context, Value);
                if (m_rf != null)
                {
                    m_rf.SetValue(Value);
                }
            }
            else
            {
                // Any other declared type, such as float or a custom class, ends here; Result has
                // already been set when this throws.
                throw new Exception("Invalid argument type");
            }
        }

        public T GetValue<T>()
        {
            T tOut = default(T);
            return tOut;
        }

        /// <summary>
        /// Requires m_rf to be set; In arguments from the value or Arg constructors have none, so
        /// this throws NullReferenceException for them.
        /// </summary>
        public string ResultsToText()
        {
            return m_rf.ToText(0);

        }

        public IResultsFormatter GetFormatter()
        {
            return m_rf;
        }

        #endregion
    }
}
