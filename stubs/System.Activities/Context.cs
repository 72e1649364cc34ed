// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// What an activity sees while it declares itself (metadata) and while it runs (contexts, DataContext).
using System.Activities.Validation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace System.Activities
{
    public delegate void CompletionCallback(NativeActivityContext context, ActivityInstance completedInstance);

    public sealed class NativeActivityMetadata
    {
        internal readonly Activity Activity;
        internal readonly ActivityMeta Meta;
        internal readonly bool CreateEmptyBindings;   // true when preparing a run, false for Validate

        internal NativeActivityMetadata(Activity activity, ActivityMeta meta, bool createEmptyBindings)
        {
            Activity = activity; Meta = meta; CreateEmptyBindings = createEmptyBindings;
        }

        public void AddChild(Activity child) { if (child != null) Meta.Children.Add(child); }
        public void AddDelegate(ActivityDelegate activityDelegate) { if (activityDelegate != null) Meta.Delegates.Add(activityDelegate); }
        public void AddImplementationVariable(Variable variable) { if (variable != null) Meta.ImplementationVariables.Add(variable); }
        public void AddValidationError(string message) => AddValidationError(new ValidationError(message));
        public void AddValidationError(ValidationError error) { error.Source ??= Activity; Meta.Errors.Add(error); }
        public void Bind(Argument binding, RuntimeArgument argument) => argument.Bound = binding;
        public void SetArgumentsCollection(Collection<RuntimeArgument> arguments) => Meta.Arguments = new List<RuntimeArgument>(arguments ?? new Collection<RuntimeArgument>());
        public void SetChildrenCollection(Collection<Activity> children) { Meta.Children = new List<Activity>(); foreach (var c in children ?? new Collection<Activity>()) AddChild(c); }
        public void SetVariablesCollection(Collection<Variable> variables) { Meta.Variables = new List<Variable>(); foreach (var v in variables ?? new Collection<Variable>()) if (v != null) Meta.Variables.Add(v); }

        /// <summary>
        /// The default CacheMetadata: every public property of the activity is declared by its type.
        /// InArgument&lt;T&gt;/OutArgument&lt;T&gt; become arguments (a null one gets an empty binding when a run
        /// is prepared), Activity and Collection&lt;Activity&gt; children, ActivityDelegate delegates and
        /// Collection&lt;Variable&gt; public variables. The lists found replace the ones set before.
        /// </summary>
        internal void ReflectMembers()
        {
            var arguments = new List<RuntimeArgument>();
            var children = new List<Activity>();
            var delegates = new List<ActivityDelegate>();
            var variables = new List<Variable>();
            foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(Activity))
            {
                var t = p.PropertyType;
                // Only In and Out arguments are reflected. WF's default CacheMetadata also
                // declares InOutArgument<T> properties, which this stub ignores.
                if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(InArgument<>) || t.GetGenericTypeDefinition() == typeof(OutArgument<>)))
                {
                    var direction = t.GetGenericTypeDefinition() == typeof(InArgument<>) ? ArgumentDirection.In : ArgumentDirection.Out;
                    var value = (Argument)p.GetValue(Activity);
                    if (value == null && CreateEmptyBindings && !p.IsReadOnly)
                    {
                        value = Argument.Create(t.GetGenericArguments()[0], direction);
                        p.SetValue(Activity, value);
                    }
                    bool required = p.Attributes[typeof(RequiredArgumentAttribute)] != null;
                    arguments.Add(new RuntimeArgument(p.Name, t.GetGenericArguments()[0], direction, required) { Bound = value });
                }
                else if (typeof(Activity).IsAssignableFrom(t))
                {
                    if (p.GetValue(Activity) is Activity a) children.Add(a);
                }
                else if (typeof(Collection<Activity>).IsAssignableFrom(t))
                {
                    if (p.GetValue(Activity) is Collection<Activity> c) foreach (var a in c) if (a != null) children.Add(a);
                }
                else if (typeof(ActivityDelegate).IsAssignableFrom(t))
                {
                    if (p.GetValue(Activity) is ActivityDelegate d) delegates.Add(d);
                }
                else if (typeof(Collection<Variable>).IsAssignableFrom(t))
                {
                    if (p.GetValue(Activity) is Collection<Variable> c) foreach (var v in c) if (v != null) variables.Add(v);
                }
            }
            Meta.Arguments = arguments;
            Meta.Children = children;
            Meta.Delegates = delegates;
            Meta.Variables = variables;
        }
    }

    public class ActivityContext
    {
        internal readonly ActivityInstance Instance;   // whose arguments Get/Set reach
        internal readonly Env Env;                     // where variables, delegate arguments and names are looked up

        internal ActivityContext(ActivityInstance instance, Env env) { Instance = instance; Env = env; }

        public WorkflowDataContext DataContext => new WorkflowDataContext(Env);
        public T GetValue<T>(InArgument<T> argument) => argument.Get(this);
        public void SetValue<T>(OutArgument<T> argument, T value) => argument.Set(this, value);

        internal Location ArgumentLocation(Argument argument)
        {
            if (argument != null && Instance.Args.TryGetValue(argument, out var location)) return location;
            throw new InvalidOperationException("The argument is not declared by activity '" + Instance.Activity.DisplayName + "'.");
        }

        internal Location Find(object variableOrDelegateArgument, string what) =>
            Env.Find(variableOrDelegateArgument)
            ?? throw new InvalidOperationException(what + " is not visible from activity '" + Instance.Activity.DisplayName + "'.");
    }

    public sealed class NativeActivityContext : ActivityContext
    {
        internal NativeActivityContext(ActivityInstance instance) : base(instance, instance.ImplEnv) { }

        public ActivityInstance ScheduleActivity(Activity activity, CompletionCallback onCompleted) =>
            Instance.Executor.Schedule(activity, Instance, Instance.PublicEnv, onCompleted, null);

        public ActivityInstance ScheduleAction(ActivityAction activityAction, CompletionCallback onCompleted = null) =>
            ScheduleDelegate(activityAction, Array.Empty<object>(), onCompleted);

        internal ActivityInstance ScheduleDelegate(ActivityDelegate activityDelegate, object[] values, CompletionCallback onCompleted)
        {
            if (activityDelegate?.Handler == null) return null;
            var env = new Env(Instance.PublicEnv);
            var arguments = activityDelegate.DelegateArguments;
            for (int i = 0; i < arguments.Length; i++)
                if (arguments[i] != null) env.Add(arguments[i], null, new Location(arguments[i].Type, values[i]));
            return Instance.Executor.Schedule(activityDelegate.Handler, Instance, env, onCompleted, null);
        }
    }

    /// <summary>The variables and root arguments visible from an activity, as properties (nearest wins).</summary>
    public sealed class WorkflowDataContext : CustomTypeDescriptor
    {
        readonly Env env;

        internal WorkflowDataContext(Env env) { this.env = env; }

        public override PropertyDescriptorCollection GetProperties()
        {
            var list = new List<PropertyDescriptor>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (var e = env; e != null; e = e.Parent)
                foreach (var (name, location) in e.Named)
                    if (seen.Add(name)) list.Add(new LocationDescriptor(name, location));
            return new PropertyDescriptorCollection(list.ToArray());
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes) => GetProperties();

        sealed class LocationDescriptor : PropertyDescriptor
        {
            readonly Location location;
            public LocationDescriptor(string name, Location location) : base(name, null) { this.location = location; }
            public override Type ComponentType => typeof(WorkflowDataContext);
            public override Type PropertyType => location.Type;
            public override bool IsReadOnly => false;
            public override object GetValue(object component) => location.Value;
            public override void SetValue(object component, object value) => location.Value = value;
            public override bool CanResetValue(object component) => false;
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) => false;
        }
    }
}
