using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;

namespace PolicyExecutor
{
    /// <summary>
    /// The root of every policy. Runs its activities one after another and, before each, hands it
    /// the runtime that the workflow's arguments carry (PSHost, Runspace, ResHandler, ScriptEvents,
    /// Policy) with the host's PolicyResults; the first activity runs as the first of the policy,
    /// with the policy's schedule id. A policy may not mix activities of two remote categories.
    /// </summary>
    public sealed class PolicySequence : NativeActivity
    {
        /// <summary>
        /// Index of the child scheduled last, kept per run as an implementation variable so
        /// children cannot see it. It starts at 0, which is the first child.
        /// </summary>
        private readonly Variable<int> lastIndexHint = new Variable<int> { Name = "LastIndexHint" };

        public PolicySequence()
        {
            Activities = new Collection<Activity>();
            Variables = new Collection<Variable>();
            this.Constraints.Add(RemoteCategoryConstraint.GetConstraint());
            this.Constraints.Add(RemoteCategoryTracker.GetConstraint());
        }

        public Collection<Activity> Activities { get; set; }
        public Collection<Variable> Variables { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // This must be declared here, or Get and Set on lastIndexHint fail at run time.
            metadata.AddImplementationVariable(this.lastIndexHint);
            metadata.SetVariablesCollection(Variables);
            metadata.SetChildrenCollection(Activities);
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // With no activities, the sequence completes at once and reads no runtime argument.
            if (Activities.Count > 0)
            {
                initializeActivity(context, Activities.First(), true);
                context.ScheduleActivity(Activities.First(), OnChildCompleted);
            }
        }

        private void OnChildCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            // With three activities, nextIndex is 1 after child 0 completes. After child 2 it is
            // 3, so nothing more is scheduled and the sequence completes.
            var nextIndex = lastIndexHint.Get(context) + 1;
            if (nextIndex < Activities.Count)
            {
                lastIndexHint.Set(context, nextIndex);
                initializeActivity(context, Activities[nextIndex], false);
                context.ScheduleActivity(Activities[nextIndex], OnChildCompleted);
            }
        }

        private void initializeActivity(NativeActivityContext context, Activity activity, bool bFirst)
        {
            // Every child must be a ScriptActivity, or the cast throws. A null policy or an empty
            // schedule id passes a null schedule id.
            var policy = (Policy)GetRuntimeArgument(context, "Policy");
            ((ScriptActivity)activity).InitializeRuntime(
                InteractiveProxy.PolicyResultsHandler,
                (PSHost)GetRuntimeArgument(context, "PSHost"),
                (Runspace)GetRuntimeArgument(context, "Runspace"),
                (PolicyExecutionEngine.IResultsHandler)GetRuntimeArgument(context, "ResHandler"),
                (PolicyExecutionEngine.IScriptEvents)GetRuntimeArgument(context, "ScriptEvents"),
                policy,
                null,
                bFirst,
                policy == null || policy.PolicyScheduleId == Guid.Empty ? (Guid?)null : policy.PolicyScheduleId);
        }

        private static object GetRuntimeArgument(NativeActivityContext context, string name)
        {
            // The lookup matches case exactly. A name the workflow does not declare gives null,
            // not an error.
            PropertyDescriptor pd = context.DataContext.GetProperties().Find(name, false);
            return pd == null ? null : pd.GetValue(context.DataContext);
        }
    }
}
