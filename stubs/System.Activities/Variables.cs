// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// Variables, delegate arguments and activity delegates (ActivityAction).
using System.Activities.Expressions;
using Portable.Xaml.Markup;

namespace System.Activities
{
    public abstract class Variable
    {
        internal Variable() { }

        public string Name { get; set; }

        /// <summary>A fresh location for a new instance of the declaring activity: the Default's value or default(T).</summary>
        internal abstract Location CreateLocation(ActivityContext context);
    }

    public sealed class Variable<T> : Variable
    {
        public Variable() { }
        public Variable(string name) { Name = name; }
        public Variable(string name, T defaultValue) : this(name) { Default = new Literal<T>(defaultValue); }

        public Activity<T> Default { get; set; }

        public T Get(ActivityContext context) => (T)context.Find(this, "Variable '" + Name + "'").Value;
        public void Set(ActivityContext context, T value) => context.Find(this, "Variable '" + Name + "'").Value = value;

        internal override Location CreateLocation(ActivityContext context) =>
            new Location(typeof(T), Default == null ? default(T) : Default.Evaluate(context));
    }

    public abstract class DelegateArgument
    {
        internal DelegateArgument() { }
        internal abstract Type Type { get; }
    }

    public sealed class DelegateInArgument<T> : DelegateArgument
    {
        public DelegateInArgument() { }
        internal override Type Type => typeof(T);
        public T Get(ActivityContext context) => (T)context.Find(this, "A delegate argument").Value;
    }

    [ContentProperty("Handler")]
    public abstract class ActivityDelegate
    {
        internal ActivityDelegate() { }
        public Activity Handler { get; set; }
        internal abstract DelegateArgument[] DelegateArguments { get; }
    }

    public sealed class ActivityAction : ActivityDelegate
    {
        internal override DelegateArgument[] DelegateArguments => Array.Empty<DelegateArgument>();
    }

    public sealed class ActivityAction<T> : ActivityDelegate
    {
        public DelegateInArgument<T> Argument { get; set; }
        internal override DelegateArgument[] DelegateArguments => new DelegateArgument[] { Argument };
    }

    public sealed class ActivityAction<T1, T2> : ActivityDelegate
    {
        public DelegateInArgument<T1> Argument1 { get; set; }
        public DelegateInArgument<T2> Argument2 { get; set; }
        internal override DelegateArgument[] DelegateArguments => new DelegateArgument[] { Argument1, Argument2 };
    }
}
