/*
 * Runs a script step that takes no inputs and reports replication measurements for every VM as a
 * collection of objects with a row count. Execute clears the shared run-parameter store, lists
 * three output bindings (the rows, their count and Result) and passes the list to ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ReplicationStatisticsGetInformationforAllVMS : ScriptActivity
    {
        public OutArgument<IEnumerable<object>> ReplicationMeasure { get; set; }


        public OutArgument<int> ReplicationRowCount { get; set; }



        public ReplicationStatisticsGetInformationforAllVMS()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationStatisticsGetInformationforAllVMS_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            // Outputs are passed as the context plus the OutArgument binding itself, not as a
            // value read with Get(context) the way inputs are.
            dInLineArgCollection.Add(new ScriptArgument("ReplicationMeasure", typeof(IEnumerable<object>), context, ReplicationMeasure, false));
            dInLineArgCollection.Add(new ScriptArgument("ReplicationRowCount", typeof(int), context, ReplicationRowCount, false));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
