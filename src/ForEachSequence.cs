using System;
using System.Activities;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Management.Automation.Host;
using GVCommon;
using PolicyExecutionEngine;
using System.Windows;

namespace PolicyExecutor
{
    /// <summary>
    /// Runs its child activities one after another, each waiting for the previous one to complete,
    /// and first passes each child the PowerShell host, runspace and result handlers.
    /// </summary>
    public sealed class ForEachSequence : NativeActivity
    {
        public Collection<Activity> Activities { get; set; }
        public Collection<Variable> Variables { get; set; }

        /// <summary>
        /// Marks that every child has run, so the completion path does not start the sequence over.
        /// </summary>
        Variable<bool> bodyCompleted = new Variable<bool>() { Name = "BodyCompleted" };

        // A variable used to remember the last index so that we can avoid having to iterate through
        // the array to find it.
        Variable<int> lastIndexHint = new Variable<int>() { Name = "LastIndexHint" };

        // Runtime objects handed down to the child activities.

        private Runspace m_interactiveRSpace = null;
        private PSHost m_host = null;
        private Policy m_policy = null;

        // Please rember: this cannot be serialized!
        private PolicyExecutionEngine.IResultsHandler m_resHandler = null;
        private IScriptEvents m_scriptEvents = null;

        Impersonator m_imp = null;
        PolicyResults m_policyResults = null;

        public ForEachSequence()
        {
            Activities = new Collection<Activity>();
            Variables = new Collection<Variable>();
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Add the private variables
            metadata.AddImplementationVariable(lastIndexHint);
            metadata.AddImplementationVariable(bodyCompleted);

            metadata.SetVariablesCollection(Variables);
            metadata.SetChildrenCollection(Activities);

            base.CacheMetadata(metadata);

            // A sequence with no child activities is reported as a validation error.
            if (Activities.Count == 0)
            {
                metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_ForEachSequence_MissingObject + this.DisplayName));
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            ScheduleChildActivities(context);
        }

        void ScheduleChildActivities(NativeActivityContext context)
        {
            // Always starts from the first child; lastIndexHint begins at its default of 0, which
            // matches the first child's index.
            if (ActivitiesCollectionIsNotEmpty() && ActivitiesHaveNotCompleted(context))
            {
                initializeActivity(Activities.First());
                context.ScheduleActivity(Activities.First(), OnChildCompletedCallback);
            }
        }

        CompletionCallback onChildCompleted;

        /// <summary>
        /// The callback delegate is created once and reused, so each scheduled child does not need
        /// a new one.
        /// </summary>
        CompletionCallback OnChildCompletedCallback
        {
            get
            {
                if (this.onChildCompleted == null)
                {
                    this.onChildCompleted = new CompletionCallback(this.OnChildCompleted);
                }
                return this.onChildCompleted;
            }
        }

        /// <summary>
        /// Works out which child finished from the saved index, not from completedInstance; this
        /// holds because only one child runs at a time.
        /// </summary>
        private void OnChildCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            // Use our index "hint" to figure out which activity ran.
            int completedActivityIndex = lastIndexHint.Get(context);

            // Get the index for the next activity.
            int nextActivityIndex = completedActivityIndex + 1;

            // See if there are any more activities to run.
            if (nextActivityIndex < Activities.Count)
            {
                // Set the index hint to the activity we are about to run.
                lastIndexHint.Set(context, nextActivityIndex);

                // Get a reference to the next activity to run
                Activity nextActivity = Activities[nextActivityIndex];

                initializeActivity(nextActivity);

                // Schedule/Run the next activity here
                context.ScheduleActivity(nextActivity, this.OnChildCompletedCallback);
            }
            else
            {
                // With bodyCompleted set, the call below finds nothing left to schedule, so the
                // sequence completes.
                bodyCompleted.Set(context, true);
                // recursive call
                ScheduleChildActivities(context);
            }

        }

        bool ActivitiesHaveNotCompleted(NativeActivityContext context)
        {
            return !bodyCompleted.Get(context);
        }


        bool ActivitiesCollectionIsNotEmpty()
        {
            return Activities.Count > 0;
        }

        void initializeActivity(Activity activity)
        {
            if (m_host != null)
            {
                ((ScriptActivity)activity).InitializeRuntime(m_policyResults, m_host, m_interactiveRSpace, m_resHandler, m_scriptEvents, m_policy, m_imp, false, null);
            }
        }
        /// <summary>
        /// This field is static, so setting it to false in one instance changes it for all
        /// sequences in the process.
        /// </summary>
        private static bool m_bFirst = true;

        public void InitializeRuntime(PolicyResults policyResults, PSHost host, Runspace psrunspace, IResultsHandler resHandler, IScriptEvents scriptEvents, Policy pol)
        {
            m_policyResults = policyResults;
            m_host = host;
            m_interactiveRSpace = psrunspace;
            m_resHandler = resHandler;
            m_scriptEvents = scriptEvents;
            m_bFirst = false;
            m_policy = pol;
        }
    }


}
