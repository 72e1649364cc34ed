/*
 * Wraps a script step that turns on replication for one VM toward a replica server and port, with
 * five on/off options. The constructor sets every option to false so each holds a literal value.
 * CacheMetadata requires text for the VM name and the server, and a number for the port. Execute
 * reads all inputs from the context in a fixed order and links the bound items for the three
 * text-backed inputs. It then adds Result and passes the list to ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ReplicationVMEnableReplication : ScriptActivity
    {
        public InArgument<string> VMName { get; set; }

        public string VMName_DisplayArg { get; set; }

        public InArgument<object> VMName_Item { get; set; }

        public string VMName_ItemProp { get; set; }


        public InArgument<string> ReplicaServer { get; set; }

        /// <summary>
        /// Design-time text shown for the replica server; this, not the runtime value, is what
        /// CacheMetadata validates.
        /// </summary>
        public string ReplicaServer_DisplayArg { get; set; }

        public InArgument<object> ReplicaServer_Item { get; set; }

        public string ReplicaServer_ItemProp { get; set; }


        public InArgument<int> ReplicaServerPort { get; set; }

        /// <summary>
        /// Text form of the port, checked by ValidateRequiredNumber rather than
        /// ValidateRequiredString because the runtime argument is an int.
        /// </summary>
        public string ReplicaServerPort_DisplayArg { get; set; }

        public InArgument<object> ReplicaServerPort_Item { get; set; }

        public string ReplicaServerPort_ItemProp { get; set; }


        public InArgument<bool> CompressionEnabled { get; set; }

        public InArgument<bool> BypassProxyServer { get; set; }

        public InArgument<bool> EnableWritePreservationAcrossDisks { get; set; }

        public InArgument<bool> ReplicateHostKvpItems { get; set; }

        public InArgument<bool> AutoResynchronizationIfRequired { get; set; }



        public ReplicationVMEnableReplication()
        {
            DisplayName = GVCommon.Activity_ResourceText.ReplicationVMEnableReplication_DisplayName;
            // Each assignment wraps false in a literal through the implicit
            // bool-to-InArgument<bool> conversion; Execute reads all five with Get(context) on
            // each run.
            CompressionEnabled = false;
            BypassProxyServer = false;
            EnableWritePreservationAcrossDisks = false;
            ReplicateHostKvpItems = false;
            AutoResynchronizationIfRequired = false;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationVMEnableReplication_IP_VMName_Label, VMName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ReplicationVMEnableReplication_IP_ReplicaServer_Label, ReplicaServer_DisplayArg);
            ValidateRequiredNumber(metadata, GVCommon.Activity_ResourceText.ReplicationVMEnableReplication_IP_ReplicaServerPort_Label, ReplicaServerPort_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> dInLineArgCollection = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            dInLineArgCollection.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
            // Each of the three named inputs is followed by its linked item under the same key, so
            // the server and port travel the same way as the VM name.
            dInLineArgCollection.Add(new ScriptArgument("ReplicaServer", ReplicaServer_ItemProp, typeof(string), ReplicaServer.Get(context), ReplicaServer.Direction.ToString(), true));
            AddLinkedOjbect("ReplicaServer", ReplicaServer_Item.Get(context));
            // The port is passed as int here, while ReplicationVMGetReplicationInformationforOneVM
            // reports ReplicaServerPort as long.
            dInLineArgCollection.Add(new ScriptArgument("ReplicaServerPort", ReplicaServerPort_ItemProp, typeof(int), ReplicaServerPort.Get(context), ReplicaServerPort.Direction.ToString(), true));
            AddLinkedOjbect("ReplicaServerPort", ReplicaServerPort_Item.Get(context));
            // The switches have no item binding or item-property selector, so they use the shorter
            // constructor with only name, type, value and direction.
            dInLineArgCollection.Add(new ScriptArgument("CompressionEnabled", typeof(bool), CompressionEnabled.Get(context), CompressionEnabled.Direction.ToString(), true));
            dInLineArgCollection.Add(new ScriptArgument("BypassProxyServer", typeof(bool), BypassProxyServer.Get(context), BypassProxyServer.Direction.ToString(), true));
            dInLineArgCollection.Add(new ScriptArgument("EnableWritePreservationAcrossDisks", typeof(bool), EnableWritePreservationAcrossDisks.Get(context), EnableWritePreservationAcrossDisks.Direction.ToString(), true));
            dInLineArgCollection.Add(new ScriptArgument("ReplicateHostKvpItems", typeof(bool), ReplicateHostKvpItems.Get(context), ReplicateHostKvpItems.Direction.ToString(), true));
            dInLineArgCollection.Add(new ScriptArgument("AutoResynchronizationIfRequired", typeof(bool), AutoResynchronizationIfRequired.Get(context), AutoResynchronizationIfRequired.Direction.ToString(), true));
            dInLineArgCollection.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(dInLineArgCollection);

        }
    }
}
