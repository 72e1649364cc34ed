// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// The statements the engine's constraint bodies are built from; they run on the same engine as any activity.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Activities.Statements
{
    /// <summary>Runs its activities one after another; its variables are fresh for each run.</summary>
    public sealed class Sequence : NativeActivity
    {
        readonly Variable<int> next = new Variable<int>();

        public Collection<Activity> Activities { get; } = new Collection<Activity>();
        public Collection<Variable> Variables { get; } = new Collection<Variable>();

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.AddImplementationVariable(next);
        }

        protected override void Execute(NativeActivityContext context) => ScheduleNext(context, null);

        void ScheduleNext(NativeActivityContext context, ActivityInstance completed)
        {
            int i = next.Get(context);
            if (i >= Activities.Count) return;
            next.Set(context, i + 1);
            context.ScheduleActivity(Activities[i], ScheduleNext);
        }
    }

    /// <summary>Runs Body once for each of Values, one after another.</summary>
    public sealed class ForEach<T> : NativeActivity
    {
        readonly Variable<IEnumerator<T>> items = new Variable<IEnumerator<T>>();

        public InArgument<IEnumerable<T>> Values { get; set; }
        public ActivityAction<T> Body { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.AddImplementationVariable(items);
        }

        protected override void Execute(NativeActivityContext context)
        {
            items.Set(context, Values.Get(context).GetEnumerator());
            ScheduleNext(context, null);
        }

        void ScheduleNext(NativeActivityContext context, ActivityInstance completed)
        {
            var e = items.Get(context);
            if (e.MoveNext()) context.ScheduleDelegate(Body, new object[] { e.Current }, ScheduleNext);
        }
    }

    /// <summary>
    /// Only Then exists here; the If in System.Activities also has an Else branch, which runs when
    /// the condition is false.
    /// </summary>
    public sealed class If : NativeActivity
    {
        public InArgument<bool> Condition { get; set; }
        public Activity Then { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            if (Condition.Get(context) && Then != null) context.ScheduleActivity(Then, null);
        }
    }

    public sealed class Assign<T> : NativeActivity
    {
        public OutArgument<T> To { get; set; }
        public InArgument<T> Value { get; set; }

        protected override void Execute(NativeActivityContext context) => To.Set(context, Value.Get(context));
    }
}
