/*
 * Runs the child ForEachSequence once per element of a collection, using workflow callbacks rather
 * than a C# loop. Execute unwraps a PowerShell PSObject and takes an enumerator from a Hashtable
 * or any IEnumerable<object>. It stores that enumerator in the items variable, advances it once,
 * writes the element to ItemValue and schedules Each. Each time Each completes, onEachComplete
 * reads the same enumerator back, advances it and schedules Each again, so the loop ends when
 * MoveNext returns false. An empty collection schedules nothing, and the activity completes at
 * once.
 */
using GVCommon;
using PolicyExecutionEngine;
using System;
using System.Activities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;

namespace PolicyExecutor
{
    public sealed class ForEachLoop : ScriptActivity
    {
        public InArgument<IEnumerable<object>> CollectionName { get; set; }
        public ForEachSequence Each { get; set; }
        public string ObjectName { get; set; }
        public string LinkedTypeName { get; set; }
        public string ItemProperty { get; set; }
        public string CollectionDisplayName { get; set; }
        /// <summary>
        /// Holds the live enumerator between Execute and every completion callback; as an
        /// implementation variable it is kept by the workflow runtime for this activity instance.
        /// </summary>
        Variable<object> items = new Variable<object>("items");
        private Variable<object> VarItemValue { get; set; }
        public OutArgument<object> ItemValue { get; set; }

        public ForEachLoop()
        {
            DisplayName = Activity_ResourceText.ForEachLoop_DisplayName;

            VarItemValue = new Variable<object>() { Name = "ForEach_ItemValue" };
            Each = new ForEachSequence() { DisplayName = "Each" };
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // A loop with no collection chosen in the designer gets a validation error, but Each
            // and both variables are still registered below.
            if (CollectionDisplayName == null)
            {
                metadata.AddValidationError(new System.Activities.Validation.ValidationError(DisplayName + ResourceText.Activities_ForEachLoop_MissingCollection));
            }
            metadata.AddChild(Each);
            metadata.AddImplementationVariable(VarItemValue);
            metadata.AddImplementationVariable(items);
            base.CacheMetadata(metadata);
        }

        private void onEachComplete(NativeActivityContext context, ActivityInstance completedInstance)
        {
            {
                // Despite the name, this is the enumerator that Execute stored in items, not the
                // collection itself.
                object collectionName = items.Get(context);

                if (collectionName is Hashtable)
                {
                }
                else if (collectionName is IDictionaryEnumerator)
                {
                    if (((IDictionaryEnumerator)collectionName).MoveNext())
                    {
                        // For a Hashtable the current item is a DictionaryEntry, so the loop body
                        // receives key and value pairs.
                        context.SetValue<object>(ItemValue, ((IDictionaryEnumerator)collectionName).Current);
                        context.ScheduleActivity(Each, new CompletionCallback(onEachComplete));
                    }
                }
                else if (collectionName is IEnumerator<object>)
                {
                    if (((IEnumerator<object>)collectionName).MoveNext())
                    {
                        var current = ((IEnumerator<object>)collectionName).Current;
                        context.SetValue<object>(ItemValue, current);
                        context.ScheduleActivity(Each, new CompletionCallback(onEachComplete));
                    }
                }
            }
        }

        protected override void Execute(NativeActivityContext context)
        {

            // The value is read as object so that a PSObject wrapper or a Hashtable can be
            // detected and handled below.
            object collectionName = context.GetValue<IEnumerable<object>>(CollectionName);

            //We need the base object itself not its wrapper.
            if (collectionName is PSObject)
                collectionName = ((PSObject)collectionName).BaseObject;

            if (collectionName is Hashtable) // true when hashtable was not returned from PowerShell command (thus not PSObjectArray)
            {
                Hashtable cname = (Hashtable)collectionName;

                IDictionaryEnumerator enumerator = cname.GetEnumerator();
                {
                    items.Set(context, enumerator);

                    if (enumerator.MoveNext())
                    {
                        context.SetValue<object>(ItemValue, enumerator.Current);
                        context.ScheduleActivity(Each, new CompletionCallback(onEachComplete));
                    }
                }
            }
            else if (collectionName is IEnumerable<object>)
            {
                var enumerator = ((IEnumerable<object>)collectionName).GetEnumerator();
                {
                    items.Set(context, enumerator);

                    if (enumerator.MoveNext())
                    {
                        // Runtime objects are handed to Each here, before its first run only;
                        // later iterations reuse what it already holds.
                        initializeEach(Each);
                        context.SetValue<object>(ItemValue, enumerator.Current);
                        context.ScheduleActivity(Each, new CompletionCallback(onEachComplete));
                    }
                }
            }
        }

        void initializeEach(ForEachSequence each)
        {
            try
            {
                if (m_host != null)
                {
                    // With no PowerShell host set, Each is left uninitialized, and ForEachSequence
                    // then skips initializing its own children as well.
                    each.InitializeRuntime(m_policyResults, m_host, m_runspace, m_resultsHandler, m_scriptEvents, m_policy);
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept; the original exception type, inner exception and stack
                // trace are dropped.
                throw (new Exception(ex.Message));
            }

        }
    }

}
