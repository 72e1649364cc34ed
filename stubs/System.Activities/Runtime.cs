// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// The run-time: locations and scopes, activity instances, the work queue, tree preparation, WorkflowInvoker.
using System.Activities.Validation;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Activities
{
    /// <summary>Storage for one variable, argument or delegate argument value.</summary>
    internal sealed class Location
    {
        public readonly Type Type;
        public object Value;
        public Location(Type type, object value) { Type = type; Value = value; }
        public static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    /// <summary>A scope: locations found by identity (Variable, DelegateArgument) or by name; lookups go outward.</summary>
    internal sealed class Env
    {
        public readonly Env Parent;
        public readonly Dictionary<object, Location> ByRef = new Dictionary<object, Location>();
        public readonly List<(string Name, Location Location)> Named = new List<(string, Location)>();

        public Env(Env parent) { Parent = parent; }

        public void Add(object key, string name, Location location)
        {
            if (key != null) ByRef[key] = location;
            if (!string.IsNullOrEmpty(name)) Named.Add((name, location));
        }

        public Location Find(object key)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e.ByRef.TryGetValue(key, out var location)) return location;
            return null;
        }

        /// <summary>Names are matched as VB does, ignoring case.</summary>
        public Location Find(string name)
        {
            for (var e = this; e != null; e = e.Parent)
                foreach (var (n, location) in e.Named)
                    if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)) return location;
            return null;
        }
    }

    /// <summary>One run of an activity: its argument values, its variables and its pending children.</summary>
    public sealed class ActivityInstance
    {
        internal readonly Activity Activity;
        internal readonly ActivityInstance Parent;
        internal readonly Executor Executor;
        internal readonly CompletionCallback OnCompleted;
        internal readonly Env ArgEnv;            // scope the argument expressions see: the parent's (or the delegate's)
        internal Env PublicEnv, ImplEnv;         // + public variables (seen by children); + implementation variables
        internal readonly Dictionary<Argument, Location> Args = new Dictionary<Argument, Location>();
        internal readonly List<(RuntimeArgument, Location)> ArgList = new List<(RuntimeArgument, Location)>();
        internal int Pending;
        internal bool Done;

        internal ActivityInstance(Activity activity, ActivityInstance parent, Executor executor, CompletionCallback onCompleted, Env argEnv)
        {
            Activity = activity; Parent = parent; Executor = executor; OnCompleted = onCompleted; ArgEnv = argEnv;
        }
    }

    /// <summary>Runs one workflow: a queue of work items done one at a time on the calling thread.</summary>
    internal sealed class Executor
    {
        readonly Queue<Action> work = new Queue<Action>();
        internal List<ValidationError> Errors;   // set when running a constraint body
        internal Activity ConstraintTarget;

        internal ActivityInstance Schedule(Activity activity, ActivityInstance parent, Env argEnv, CompletionCallback onCompleted, IDictionary<string, object> inputs)
        {
            if (activity == null) throw new ArgumentNullException(nameof(activity));
            if (activity.Meta == null)
                throw new InvalidOperationException("Activity '" + activity.DisplayName + "' cannot be scheduled: it is not a declared child or delegate handler.");
            var instance = new ActivityInstance(activity, parent, this, onCompleted, argEnv);
            if (parent != null) parent.Pending++;
            work.Enqueue(() => Start(instance, inputs));
            return instance;
        }

        internal void Run()
        {
            while (work.Count > 0) work.Dequeue()();
        }

        void Start(ActivityInstance instance, IDictionary<string, object> inputs)
        {
            var activity = instance.Activity;
            var argContext = new ActivityContext(instance, instance.ArgEnv);
            foreach (var ra in activity.Meta.Arguments)
            {
                var expression = ra.Bound?.Expression;
                Location location;
                if (inputs != null && ra.Direction == ArgumentDirection.In && inputs.TryGetValue(ra.Name, out var input))
                    location = new Location(ra.Type, input);
                else if (ra.Direction != ArgumentDirection.In && expression != null)
                    location = expression.Reference(argContext);      // Out arguments write through to their target
                else
                    location = new Location(ra.Type, expression != null ? expression.Evaluate(argContext) : Location.DefaultOf(ra.Type));
                if (ra.Bound != null) instance.Args[ra.Bound] = location;
                instance.ArgList.Add((ra, location));
            }
            instance.PublicEnv = new Env(instance.ArgEnv);
            activity.AddNamedArguments(instance);
            foreach (var v in activity.Meta.Variables) instance.PublicEnv.Add(v, v.Name, v.CreateLocation(argContext));
            instance.ImplEnv = new Env(instance.PublicEnv);
            foreach (var v in activity.Meta.ImplementationVariables) instance.ImplEnv.Add(v, null, v.CreateLocation(argContext));

            activity.OnExecute(new NativeActivityContext(instance));
            TryComplete(instance);
        }

        void TryComplete(ActivityInstance instance)
        {
            if (instance.Pending > 0 || instance.Done) return;
            instance.Done = true;
            var parent = instance.Parent;
            if (parent == null) return;
            if (instance.OnCompleted == null)
            {
                parent.Pending--;
                TryComplete(parent);
            }
            else
            {
                work.Enqueue(() =>
                {
                    parent.Pending--;
                    instance.OnCompleted(new NativeActivityContext(parent), instance);
                    TryComplete(parent);
                });
            }
        }
    }

    /// <summary>Caches the metadata of a whole tree and collects its validation errors.</summary>
    internal static class WorkflowTree
    {
        internal static List<Activity> Prepare(Activity root, bool createEmptyBindings)
        {
            var all = new List<Activity>();
            void Walk(Activity activity, Activity parent)
            {
                activity.Meta = new ActivityMeta { Parent = parent };
                activity.Id = (all.Count + 1).ToString();
                all.Add(activity);
                var metadata = new NativeActivityMetadata(activity, activity.Meta, createEmptyBindings);
                activity.OnCacheMetadata(metadata);
                activity.AddResultArgument(metadata);
                foreach (var child in activity.Meta.Children) Walk(child, activity);
                foreach (var d in activity.Meta.Delegates) if (d.Handler != null) Walk(d.Handler, activity);
            }
            Walk(root, null);
            return all;
        }

        /// <summary>Metadata errors, required In arguments without a value, duplicate argument names, then constraints.</summary>
        internal static List<ValidationError> Validate(Activity root, bool createEmptyBindings, IDictionary<string, object> inputs)
        {
            var all = Prepare(root, createEmptyBindings);
            var errors = new List<ValidationError>();
            foreach (var activity in all)
            {
                errors.AddRange(activity.Meta.Errors);
                foreach (var ra in activity.Meta.Arguments)
                {
                    bool supplied = ra.Bound?.Expression != null || (activity == root && inputs != null && inputs.ContainsKey(ra.Name));
                    if (ra.IsRequired && ra.Direction == ArgumentDirection.In && !supplied)
                        errors.Add(new ValidationError("Value for a required activity argument '" + ra.Name + "' was not supplied.") { Source = activity });
                }
                foreach (var name in activity.Meta.Arguments.GroupBy(a => a.Name).Where(g => g.Count() > 1).Select(g => g.Key))
                    errors.Add(new ValidationError("More than one argument is named '" + name + "'.") { Source = activity });
            }
            foreach (var activity in all)
                foreach (var constraint in activity.ConstraintList)
                    constraint.Run(activity, errors);
            return errors;
        }

        /// <summary>Everything declared below an activity (children and delegate handlers), depth first.</summary>
        internal static IEnumerable<Activity> Descendants(Activity activity)
        {
            if (activity.Meta == null) yield break;
            foreach (var child in activity.Meta.Children.Concat(activity.Meta.Delegates.Select(d => d.Handler)).Where(a => a != null))
            {
                yield return child;
                foreach (var d in Descendants(child)) yield return d;
            }
        }
    }

    public sealed class WorkflowInvoker
    {
        readonly Activity workflow;

        public WorkflowInvoker(Activity workflow)
        {
            this.workflow = workflow ?? throw new ArgumentNullException(nameof(workflow));
        }

        /// <summary>Validates, then runs the workflow to completion on this thread; returns the root's Out arguments.</summary>
        public IDictionary<string, object> Invoke(IDictionary<string, object> inputs)
        {
            inputs ??= new Dictionary<string, object>();
            var errors = WorkflowTree.Validate(workflow, true, inputs);
            if (errors.Count > 0)
                throw new InvalidWorkflowException("The workflow has validation errors:" + string.Concat(errors.Select(e => Environment.NewLine + e)));
            foreach (var name in inputs.Keys)
                if (!workflow.Meta.Arguments.Any(a => a.Direction == ArgumentDirection.In && a.Name == name))
                    throw new ArgumentException("The root activity has no In argument named '" + name + "'.", nameof(inputs));

            var executor = new Executor();
            var root = executor.Schedule(workflow, null, new Env(null), null, inputs);
            executor.Run();
            var outputs = new Dictionary<string, object>();
            foreach (var (ra, location) in root.ArgList)
                if (ra.Direction != ArgumentDirection.In) outputs[ra.Name] = location.Value;
            return outputs;
        }

        /// <summary>Runs Invoke on a new background thread; an error there is traced, not thrown.</summary>
        public void InvokeAsync(IDictionary<string, object> inputs, object userState)
        {
            // userState is ignored and no completion is reported. WF's WorkflowInvoker raises
            // InvokeCompleted with the outputs or the error and that userState.
            var thread = new Thread(() =>
            {
                try { Invoke(inputs); }
                catch (Exception e) { Diagnostics.Trace.TraceError("Workflow run failed: " + e); }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }

    public class InvalidWorkflowException : Exception
    {
        public InvalidWorkflowException(string message) : base(message) { }
    }
}
