// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// The activity base classes, DynamicActivity and the metadata an activity declares.
using System.Activities.Validation;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Activities
{
    public abstract class Activity
    {
        string displayName;
        internal ActivityMeta Meta;   // set each time the tree is prepared (validation or run)
        internal string Id;

        protected Activity() { }

        /// <summary>The CLR type name until something is assigned; null is stored as "".</summary>
        public string DisplayName
        {
            get { return displayName ?? GetType().Name; }
            set { displayName = value ?? ""; }
        }

        protected Collection<Constraint> Constraints { get; } = new Collection<Constraint>();
        internal Collection<Constraint> ConstraintList => Constraints;

        public override string ToString() => Id == null ? DisplayName : Id + ": " + DisplayName;

        internal virtual void OnCacheMetadata(NativeActivityMetadata metadata) { }
        internal virtual void OnExecute(NativeActivityContext context) { }
        internal virtual void AddResultArgument(NativeActivityMetadata metadata) { }
        internal virtual void AddNamedArguments(ActivityInstance instance) { }

        /// <summary>The value of this activity used as an argument expression.</summary>
        internal virtual object Evaluate(ActivityContext context) =>
            throw new NotSupportedException(GetType().Name + " cannot be used as a value expression in this stand-in.");

        /// <summary>The location this activity names when used as an Out argument expression.</summary>
        internal virtual Location Reference(ActivityContext context) =>
            throw new NotSupportedException(GetType().Name + " cannot be used as a reference expression in this stand-in.");
    }

    public abstract class Activity<TResult> : Activity
    {
        public OutArgument<TResult> Result { get; set; }

        internal override void AddResultArgument(NativeActivityMetadata metadata)
        {
            foreach (var a in metadata.Meta.Arguments)
                if (a.Name == "Result") return;
            if (Result == null && metadata.CreateEmptyBindings) Result = new OutArgument<TResult>();
            var ra = new RuntimeArgument("Result", typeof(TResult), ArgumentDirection.Out);
            metadata.Bind(Result, ra);
            metadata.Meta.Arguments.Add(ra);
        }
    }

    public abstract class NativeActivity : Activity
    {
        protected NativeActivity() { }
        protected virtual void CacheMetadata(NativeActivityMetadata metadata) => metadata.ReflectMembers();
        protected abstract void Execute(NativeActivityContext context);
        internal override void OnCacheMetadata(NativeActivityMetadata metadata) => CacheMetadata(metadata);
        internal override void OnExecute(NativeActivityContext context) => Execute(context);
    }

    public abstract class NativeActivity<TResult> : Activity<TResult>
    {
        protected NativeActivity() { }
        protected virtual void CacheMetadata(NativeActivityMetadata metadata) => metadata.ReflectMembers();
        protected abstract void Execute(NativeActivityContext context);
        internal override void OnCacheMetadata(NativeActivityMetadata metadata) => CacheMetadata(metadata);
        internal override void OnExecute(NativeActivityContext context) => Execute(context);
    }

    /// <summary>Base of the expressions here; they are evaluated inline, never scheduled.</summary>
    public abstract class CodeActivity<TResult> : Activity<TResult>
    {
        /// <summary>
        /// WF's CodeActivity&lt;TResult&gt; makes subclasses override Execute(CodeActivityContext).
        /// This stub declares no Execute, and its values come from Evaluate instead.
        /// </summary>
        protected CodeActivity() { }
    }

    /// <summary>The root built from an &lt;Activity x:Class&gt; document: declared arguments plus one child.</summary>
    public sealed class DynamicActivity : Activity
    {
        Activity body;

        public string Name { get; set; }
        public KeyedCollection<string, DynamicActivityProperty> Properties { get; } = new PropertyCollection();
        public Func<Activity> Implementation { get; set; }

        internal override void OnCacheMetadata(NativeActivityMetadata metadata)
        {
            foreach (var p in Properties)
            {
                if (p.Type == null || !p.Type.IsGenericType) continue;
                var def = p.Type.GetGenericTypeDefinition();
                // Only InArgument<T> and OutArgument<T> properties become arguments here. WF's
                // DynamicActivity also takes InOutArgument<T> properties, which this stub skips.
                if (def != typeof(InArgument<>) && def != typeof(OutArgument<>)) continue;
                var direction = def == typeof(InArgument<>) ? ArgumentDirection.In : ArgumentDirection.Out;
                var type = p.Type.GetGenericArguments()[0];
                if (p.Binding == null || p.Binding.ArgumentType != type) p.Binding = Argument.Create(type, direction);
                var ra = new RuntimeArgument(p.Name, type, direction);
                metadata.Bind(p.Binding, ra);
                metadata.Meta.Arguments.Add(ra);
            }
            body = Implementation?.Invoke();
            metadata.AddChild(body);
        }

        internal override void OnExecute(NativeActivityContext context)
        {
            if (body != null) context.ScheduleActivity(body, null);
        }

        // The root's arguments are visible by name to everything below it (VB names, DataContext).
        internal override void AddNamedArguments(ActivityInstance instance)
        {
            foreach (var (ra, location) in instance.ArgList) instance.PublicEnv.Add(null, ra.Name, location);
        }

        sealed class PropertyCollection : KeyedCollection<string, DynamicActivityProperty>
        {
            protected override string GetKeyForItem(DynamicActivityProperty item) => item.Name;
        }
    }

    public sealed class DynamicActivityProperty
    {
        internal Argument Binding;
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    /// <summary>What CacheMetadata declared for one activity.</summary>
    internal sealed class ActivityMeta
    {
        public Activity Parent;
        public List<RuntimeArgument> Arguments = new List<RuntimeArgument>();
        public List<Activity> Children = new List<Activity>();
        public List<ActivityDelegate> Delegates = new List<ActivityDelegate>();
        public List<Variable> Variables = new List<Variable>();
        public List<Variable> ImplementationVariables = new List<Variable>();
        public List<ValidationError> Errors = new List<ValidationError>();
    }
}
