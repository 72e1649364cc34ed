/*
 * Wraps a script step that takes no inputs and returns replication information for every VM as a
 * collection of objects with its row count. Execute clears the shared run parameters, adds the two
 * output bindings and Result, and calls ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ReplicationVMGetReplicationInformationforAllVMs : ScriptActivity
    {
        /// <summary>
        /// Items are typed only as object; nothing here fixes their shape.
        /// </summary>
        public OutArgument<IEnumerable<object>> VMReplication { get; set; }


        /// <summary>
        /// Reported as a separate int output alongside the collection.
        /// </summary>
        public OutArgument<int> VMReplicationRowCount { get; set; }



        public ReplicationVMGetReplicationInformationforAllVMs()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationVMGetReplicationInformationforAllVMs_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            dInLineArgCollection.Add(new ScriptArgument("VMReplication", typeof(IEnumerable<object>), context, VMReplication, false));
            dInLineArgCollection.Add(new ScriptArgument("VMReplicationRowCount", typeof(int), context, VMReplicationRowCount, false));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
