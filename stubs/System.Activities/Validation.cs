// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// Validation: errors, constraints (run on the same engine), and ActivityValidationServices.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Activities.Validation
{
    public sealed class ValidationError
    {
        internal Activity Source;

        public ValidationError(string message) { Message = message; }

        public string Message { get; }

        public override string ToString() => Source == null ? Message : "'" + Source.DisplayName + "': " + Message;
    }

    public sealed class ValidationResults
    {
        internal ValidationResults(IList<ValidationError> errors) { Errors = new ReadOnlyCollection<ValidationError>(errors); }

        public ReadOnlyCollection<ValidationError> Errors { get; }
    }

    public static class ActivityValidationServices
    {
        /// <summary>Caches the whole tree's metadata without empty bindings, checks it and runs the constraints.</summary>
        public static ValidationResults Validate(Activity toValidate) =>
            new ValidationResults(WorkflowTree.Validate(toValidate, false, null));
    }

    /// <summary>Handed to a constraint body; GetParentChain and GetChildSubtree read the tree through it.</summary>
    public sealed class ValidationContext
    {
        internal readonly Activity Target;
        internal ValidationContext(Activity target) { Target = target; }
    }

    public abstract class Constraint
    {
        internal Constraint() { }
        internal abstract void Run(Activity target, List<ValidationError> errors);
    }

    /// <summary>Its Body runs for each activity of the validated tree that is a T; AssertValidation adds errors.</summary>
    public sealed class Constraint<T> : Constraint
    {
        public ActivityAction<T, ValidationContext> Body { get; set; }

        internal override void Run(Activity target, List<ValidationError> errors)
        {
            if (!(target is T) || Body?.Handler == null) return;
            WorkflowTree.Prepare(Body.Handler, true);
            var env = new Env(null);
            if (Body.Argument1 != null) env.Add(Body.Argument1, null, new Location(typeof(T), target));
            if (Body.Argument2 != null) env.Add(Body.Argument2, null, new Location(typeof(ValidationContext), new ValidationContext(target)));
            var executor = new Executor { Errors = errors, ConstraintTarget = target };
            executor.Schedule(Body.Handler, null, env, null, null);
            executor.Run();
        }
    }

    /// <summary>The ancestors of the validated activity, from its parent to the root (a delegate handler's parent is the delegate's owner).</summary>
    public sealed class GetParentChain : CodeActivity<IEnumerable<Activity>>
    {
        public InArgument<ValidationContext> ValidationContext { get; set; }

        internal override object Evaluate(ActivityContext context)
        {
            var target = ((ValidationContext)ValidationContext.Expression.Evaluate(context)).Target;
            var chain = new List<Activity>();
            for (var a = target.Meta?.Parent; a != null; a = a.Meta.Parent) chain.Add(a);
            return chain;
        }
    }

    /// <summary>Every activity below the validated one.</summary>
    public sealed class GetChildSubtree : CodeActivity<IEnumerable<Activity>>
    {
        public InArgument<ValidationContext> ValidationContext { get; set; }

        internal override object Evaluate(ActivityContext context) =>
            WorkflowTree.Descendants(((ValidationContext)ValidationContext.Expression.Evaluate(context)).Target).ToList();
    }

    public sealed class AssertValidation : NativeActivity
    {
        public InArgument<bool> Assertion { get; set; }
        public InArgument<string> Message { get; set; }
        public InArgument<string> PropertyName { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            var executor = context.Instance.Executor;
            if (!Assertion.Get(context) && executor.Errors != null)
                executor.Errors.Add(new ValidationError(Message.Get(context)) { Source = executor.ConstraintTarget });
        }
    }
}
