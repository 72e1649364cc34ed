// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// Expressions used as argument values: Literal<T>, VB names (no VB compiler), variables, delegate arguments, lambdas.
using System.Activities.Expressions;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Portable.Xaml.Markup;

namespace System.Activities.Expressions
{
    [ContentProperty("Value")]
    public sealed class Literal<T> : CodeActivity<T>
    {
        public Literal() { }
        public Literal(T value) { Value = value; }

        public T Value { get; set; }

        public override string ToString() => Value == null ? "null" : Value.ToString();
        internal override object Evaluate(ActivityContext context) => Value;
    }
}

namespace Microsoft.VisualBasic.Activities
{
    using System;
    using System.Activities;

    /// <summary>A VB expression read for its value; only a bare variable or argument name can be evaluated.</summary>
    public sealed class VisualBasicValue<TResult> : CodeActivity<TResult>
    {
        public VisualBasicValue() { }
        public VisualBasicValue(string expressionText) { ExpressionText = expressionText; }

        public string ExpressionText { get; set; }

        internal override object Evaluate(ActivityContext context) =>
            VbName.Convert(VbName.Resolve(ExpressionText, context).Value, typeof(TResult));
    }

    /// <summary>A VB expression naming the variable or argument an Out argument writes to.</summary>
    public sealed class VisualBasicReference<TResult> : Activity
    {
        public VisualBasicReference() { }

        public string ExpressionText { get; set; }

        internal override Location Reference(ActivityContext context) => VbName.Resolve(ExpressionText, context);
    }

    internal static class VbName
    {
        static readonly Regex Identifier = new Regex(@"^\s*[A-Za-z_][A-Za-z0-9_]*\s*$");

        internal static Location Resolve(string text, ActivityContext context)
        {
            if (text == null || !Identifier.IsMatch(text))
                throw new NotSupportedException("VB expression '" + text + "' is not supported: this stand-in evaluates only a bare variable or argument name.");
            return context.Env.Find(text.Trim())
                ?? throw new InvalidOperationException("'" + text.Trim() + "' is not a variable or argument visible from activity '" + context.Instance.Activity.DisplayName + "'.");
        }

        /// <summary>
        /// As VB converts a simple value: null gives default, a conversion operator of either type is used
        /// (e.g. Password to string), IConvertible values are converted.
        /// </summary>
        internal static object Convert(object value, Type type)
        {
            if (value == null) return Location.DefaultOf(type);
            if (type.IsInstanceOfType(value)) return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            var source = value.GetType();
            var op = source.GetMethods().Concat(target.GetMethods()).FirstOrDefault(m =>
                m.IsStatic && (m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == target
                && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(source));
            if (op != null) return op.Invoke(null, new[] { value });
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
                return System.Convert.ChangeType(value, target, CultureInfo.CurrentCulture);
            return value;
        }
    }
}

namespace System.Activities
{
    /// <summary>The value of a Variable, for InArgument&lt;T&gt;(Variable).</summary>
    internal sealed class VariableValue<T> : CodeActivity<T>
    {
        readonly Variable variable;
        public VariableValue(Variable variable) { this.variable = variable; }
        internal override object Evaluate(ActivityContext context) => context.Find(variable, "Variable '" + variable.Name + "'").Value;
    }

    /// <summary>The location of a Variable, for OutArgument&lt;T&gt;(Variable).</summary>
    internal sealed class VariableReference : Activity
    {
        readonly Variable variable;
        public VariableReference(Variable variable) { this.variable = variable; }
        internal override Location Reference(ActivityContext context) => context.Find(variable, "Variable '" + variable.Name + "'");
    }

    internal sealed class DelegateArgumentValue<T> : CodeActivity<T>
    {
        readonly DelegateArgument argument;
        public DelegateArgumentValue(DelegateArgument argument) { this.argument = argument; }
        internal override object Evaluate(ActivityContext context) => context.Find(argument, "A delegate argument").Value;
    }

    /// <summary>A C# lambda over the ActivityContext, compiled when first evaluated.</summary>
    internal sealed class LambdaValue<T> : CodeActivity<T>
    {
        readonly Expression<Func<ActivityContext, T>> expression;
        Func<ActivityContext, T> compiled;
        public LambdaValue(Expression<Func<ActivityContext, T>> expression) { this.expression = expression; }
        internal override object Evaluate(ActivityContext context) => (compiled ??= expression.Compile())(context);
    }
}
