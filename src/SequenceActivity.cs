/*
 * A workflow activity that runs its children one at a time, in list order. Execute schedules the
 * first child. Each completion callback moves a stored index forward and schedules the next child,
 * until the last one sets a completed flag. InitializeRuntime must be called before execution for
 * the children to be set up: just before it is scheduled, each child gets the stored host,
 * runspace, handlers, policy and impersonator. If that call never happens, the children are
 * scheduled without setup.
 */
using System.Activities;
using System.Activities.Validation;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Management.Automation.Host;
using System.ComponentModel;
using System.Windows.Markup;

namespace PolicyExecutor
{
    public sealed class SequenceActivity : NativeActivity
    {
        #region Private Fields

        /// <summary>
        /// These seven fields are written only by InitializeRuntime and read only when children are
        /// set up.
        /// </summary>
        private System.Management.Automation.Runspaces.Runspace m_interactiveRSpace;
        private System.Management.Automation.Host.PSHost m_host;
        private Policy m_policy;
        private PolicyExecutionEngine.IResultsHandler m_resHandler;
        private PolicyExecutionEngine.IScriptEvents m_scriptEvents;
        private PolicyExecutionEngine.Impersonator m_imp;
        private PolicyResults m_policyResults;
        private string m_strName;

        public Collection<Activity> Activities { get; set; }
        public Collection<Variable> Variables { get; set; }

        /// <summary>
        /// Per-instance workflow variables: the completed flag and the index of the child that is
        /// running. Both start at their defaults, false and 0.
        /// </summary>
        private readonly Variable<bool> bodyCompleted = new Variable<bool> { Name = "BodyCompleted" };
        private readonly Variable<int> lastIndexHint = new Variable<int> { Name = "LastIndexHint" };

        // Callback
        private CompletionCallback onChildCompleted;

        #endregion

        #region Constructor

        public SequenceActivity()
        {
            Activities = new Collection<Activity>();
            Variables = new Collection<Variable>();
            // Copies DisplayName once, so later changes to DisplayName do not change Name.
            Name = this.DisplayName; //Set name so that UI will pick it up

        }

        #endregion

        #region Properties & Overrides

        /// <summary>
        /// Add implementation and public variables to collections using CacheMetadata.
        /// </summary>
        /// <param name="metadata"></param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            //Add implementation variables
            metadata.AddImplementationVariable(this.lastIndexHint);
            // Both are implementation variables, so they live per activity instance and stay
            // hidden from child activities.
            metadata.AddImplementationVariable(this.bodyCompleted);

            //Add public variables
            metadata.SetVariablesCollection(Variables);

            //Pass a collection of child activities to the workflow designer so that it can render child activities.
            metadata.SetChildrenCollection(Activities);

            // Called after the variables and children are registered; the child-count check runs
            // last.
            base.CacheMetadata(metadata);

            //Make sure at least one activity has been added to the Sequence
            if (Activities.Count == 0)
            {
                // An empty sequence is rejected at validation time, so Execute can assume at least
                // one child when the workflow is valid.
                metadata.AddValidationError(new ValidationError("At least one object must be added to " + this.DisplayName));
            }
        }

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        #endregion

        #region Schedule Children

        #region Execute Method

        // If your activity returns a value, derive from NativeActivity<TResult> and return the value from the Execute method.
        protected override void Execute(NativeActivityContext context)
        {
            // Schedule First Activity in Sequence.
            ScheduleChildActivities(context);
        }

        /// <summary>
        /// Schedules index 0 only while the list is non-empty and the completed flag is false. The
        /// same method is called again after the last child finishes, and then it does nothing.
        /// </summary>
        private void ScheduleChildActivities(NativeActivityContext context)
        {
            if (ActivitiesCollectionIsNotEmpty() && ActivitiesHaveNotCompleted(context))
            {
                // The child is set up just before it is scheduled, so it gets the runtime objects
                // stored by then.
                initializeActivity(Activities.First());
                context.ScheduleActivity(Activities.First(), OnChildCompletedCallback); // OnChildCompletedCallback is called for each child activity as it's completed.
            }
        }

        /// <summary>
        /// Creates the delegate on first use and reuses it, so every scheduling call passes the
        /// same callback instance.
        /// </summary>
        private CompletionCallback OnChildCompletedCallback
        {
            get
            {
                if (null == onChildCompleted)
                {
                    onChildCompleted = new CompletionCallback(OnChildCompleted);
                }

                return onChildCompleted;
            }
        }

        /// <summary>
        /// With three children, child 0 runs first while the index is 0. Its completion sets the
        /// index to 1 and schedules child 1, and the next completion moves to child 2. When child 2
        /// completes, nextIndex is 3, which is not less than 3, so the flag is set.
        /// </summary>
        private void OnChildCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            var workingIndex = lastIndexHint.Get(context);
            var nextIndex = workingIndex + 1;
            if (nextIndex < Activities.Count)
            {
                lastIndexHint.Set(context, nextIndex);
                var activity = Activities[nextIndex];
                initializeActivity(activity);
                context.ScheduleActivity(activity, OnChildCompletedCallback);
            }
            else
            {
                // Once the flag is true, the following call schedules nothing, and with no child
                // pending the activity can complete.
                bodyCompleted.Set(context, true);
                ScheduleChildActivities(context); //Break out
            }
        }

        #endregion

        #region validators

        private bool ActivitiesHaveNotCompleted(NativeActivityContext context)
        {
            return !bodyCompleted.Get(context);
        }

        private bool ActivitiesCollectionIsNotEmpty()
        {
            return Activities.Count > 0;
        }

        #endregion
        #endregion

        #region ScriptRuntime

        /// <summary>
        /// Stores the runtime objects for later child setup; it only assigns the fields and does
        /// not touch any child itself.
        /// </summary>
        public void InitializeRuntime(PolicyResults policyResults, PSHost host, Runspace psrunspace, PolicyExecutionEngine.IResultsHandler resHandler, PolicyExecutionEngine.IScriptEvents scriptEvents, Policy policy, PolicyExecutionEngine.Impersonator imp)
        {
            m_policyResults = policyResults;
            m_host = host;
            m_interactiveRSpace = psrunspace;
            m_resHandler = resHandler;
            m_scriptEvents = scriptEvents;
            m_policy = policy;
            m_imp = imp;
        }

        /// <summary>
        /// Skips setup entirely when no host has been stored. Otherwise it casts the child to
        /// ScriptActivity, so a child of another type throws InvalidCastException here.
        /// </summary>
        private void initializeActivity(Activity activity)
        {
            if (m_host != null)
            {
                ((ScriptActivity)activity).InitializeRuntime(m_policyResults, m_host, m_interactiveRSpace, m_resHandler, m_scriptEvents, m_policy, m_imp, false, null);
            }
        }

        #endregion
    }
}
