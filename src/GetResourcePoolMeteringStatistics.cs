/*
 * Workflow activity that asks for metering figures of one resource pool. It sends the pool name
 * and pool type as inputs and collects a duration, four memory and processor figures, a disk
 * allocation and Result. The pool name has a display text, an item property and a linked object,
 * and CacheMetadata checks its display text. The pool type is enforced only by RequiredArgument.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Gets metrics for a resource pool."
    public sealed class GetResourcePoolMeteringStatistics : ScriptActivity
    {
        public InArgument<string> ResourcePoolName { get; set; }
        public string ResourcePoolName_DisplayArg { get; set; }
        public InArgument<object> ResourcePoolName_Item { get; set; }
        public string ResourcePoolName_ItemProp { get; set; }
        /// <summary>
        /// An unbound ResourcePoolType is rejected by the workflow runtime, so CacheMetadata has no
        /// matching check.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> ResourcePoolType { get; set; }
        /// <summary>
        /// MeteringDuration is declared as DateTime and its ScriptArgument below uses
        /// typeof(DateTime), so the two must change together.
        /// </summary>
        public OutArgument<DateTime> MeteringDuration { get; set; }
        /// <summary>
        /// The five usage and allocation outputs are int, and each of them is registered with
        /// typeof(int) in Execute.
        /// </summary>
        public OutArgument<int> AverageProcessorUsage { get; set; }
        public OutArgument<int> AverageMemoryUsage { get; set; }
        public OutArgument<int> MinimumMemoryUsage { get; set; }
        public OutArgument<int> MaximumMemoryUsage { get; set; }
        public OutArgument<int> TotalDiskAllocation { get; set; }

        public GetResourcePoolMeteringStatistics()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetResourcePoolMeteringStatistics_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.GetResourcePoolMeteringStatistics_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // Clearing first keeps the linked object from this run apart from any earlier run of
            // the same instance.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(String), ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
            AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
            // The pool type has no item property and no linked object, so the shorter constructor
            // is used.
            listScriptArgument.Add(new ScriptArgument("ResourcePoolType", typeof(String), ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));
            listScriptArgument.Add(new ScriptArgument("MeteringDuration", typeof(DateTime), context, MeteringDuration, false));
            listScriptArgument.Add(new ScriptArgument("AverageProcessorUsage", typeof(int), context, AverageProcessorUsage, false));
            listScriptArgument.Add(new ScriptArgument("AverageMemoryUsage", typeof(int), context, AverageMemoryUsage, false));
            listScriptArgument.Add(new ScriptArgument("MinimumMemoryUsage", typeof(int), context, MinimumMemoryUsage, false));
            listScriptArgument.Add(new ScriptArgument("MaximumMemoryUsage", typeof(int), context, MaximumMemoryUsage, false));
            listScriptArgument.Add(new ScriptArgument("TotalDiskAllocation", typeof(int), context, TotalDiskAllocation, false));
            // Result comes last, after the six statistics outputs.
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listScriptArgument);
        }
    }
}
