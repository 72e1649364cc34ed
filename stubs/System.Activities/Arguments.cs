// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// Arguments: the binding of an activity's input or output to an expression.
using System.Activities.Expressions;
using System.Linq.Expressions;

namespace System.Activities
{
    public enum ArgumentDirection { In, Out, InOut }

    public abstract class Argument
    {
        internal Argument(Type type, ArgumentDirection direction) { ArgumentType = type; Direction = direction; }

        public Type ArgumentType { get; }
        public ArgumentDirection Direction { get; }
        public Activity Expression { get; set; }

        /// <summary>The value of this argument in the activity that declared it.</summary>
        public object Get(ActivityContext context) => context.ArgumentLocation(this).Value;

        /// <summary>Stores a value already of ArgumentType; an Out argument bound to a variable writes the variable.</summary>
        public void Set(ActivityContext context, object value) => context.ArgumentLocation(this).Value = value;

        public static Argument Create(Type type, ArgumentDirection direction)
        {
            // WF's Argument.Create also builds an InOutArgument<T>. In this stub, InOut throws
            // NotSupportedException.
            var definition = direction == ArgumentDirection.In ? typeof(InArgument<>)
                : direction == ArgumentDirection.Out ? typeof(OutArgument<>)
                : throw new NotSupportedException("InOut arguments are not supported by this stand-in.");
            return (Argument)Activator.CreateInstance(definition.MakeGenericType(type));
        }
    }

    public abstract class InArgument : Argument
    {
        internal InArgument(Type type) : base(type, ArgumentDirection.In) { }
    }

    public sealed class InArgument<T> : InArgument
    {
        public InArgument() : base(typeof(T)) { }
        public InArgument(T constValue) : this() { Expression = new Literal<T>(constValue); }
        public InArgument(Activity<T> expression) : this() { Expression = expression; }
        public InArgument(Variable variable) : this() { if (variable != null) Expression = new VariableValue<T>(variable); }
        public InArgument(Expression<Func<ActivityContext, T>> expression) : this() { Expression = new LambdaValue<T>(expression); }

        public new Activity<T> Expression
        {
            get { return (Activity<T>)base.Expression; }
            set { base.Expression = value; }
        }

        public new T Get(ActivityContext context) => (T)base.Get(context);
        public void Set(ActivityContext context, T value) => base.Set(context, value);

        public static implicit operator InArgument<T>(T constValue) => new InArgument<T>(constValue);
        public static implicit operator InArgument<T>(Activity<T> expression) => new InArgument<T>(expression);
        public static implicit operator InArgument<T>(Variable variable) => new InArgument<T>(variable);
        public static implicit operator InArgument<T>(DelegateArgument delegateArgument) =>
            new InArgument<T> { Expression = new DelegateArgumentValue<T>(delegateArgument) };
    }

    public abstract class OutArgument : Argument
    {
        internal OutArgument(Type type) : base(type, ArgumentDirection.Out) { }
    }

    public sealed class OutArgument<T> : OutArgument
    {
        public OutArgument() : base(typeof(T)) { }

        public void Set(ActivityContext context, T value) => base.Set(context, value);

        public static implicit operator OutArgument<T>(Variable variable) =>
            new OutArgument<T> { Expression = new VariableReference(variable) };
    }

    /// <summary>An argument as declared in CacheMetadata: name, type, direction, and the Argument bound to it.</summary>
    public sealed class RuntimeArgument
    {
        internal readonly string Name;
        internal readonly Type Type;
        internal readonly ArgumentDirection Direction;
        internal readonly bool IsRequired;
        internal Argument Bound;

        public RuntimeArgument(string name, Type argumentType, ArgumentDirection direction) : this(name, argumentType, direction, false) { }

        public RuntimeArgument(string name, Type argumentType, ArgumentDirection direction, bool isRequired)
        {
            Name = name; Type = argumentType; Direction = direction; IsRequired = isRequired;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredArgumentAttribute : Attribute { }
}
