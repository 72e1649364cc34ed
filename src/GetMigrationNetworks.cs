/*
 * Defines a workflow activity that takes an optional network priority and a subnet text. It
 * returns a collection of migration networks and their count through two output arguments.
 * CacheMetadata checks NetPriority's display text as an optional number, and MigSubnet gets no
 * check. Execute adds the two inputs with their linked items, then the two outputs, then Result,
 * and hands the list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Presentation;

namespace PolicyExecutor
{
    public sealed class GetMigrationNetworks : ScriptActivity
    {

        /// <summary>
        /// Nullable double, so a priority left unset reads as null rather than zero.
        /// </summary>
        public InArgument<Double?> NetPriority { get; set; }
        public string NetPriority_DisplayArg { get; set; }
        public InArgument<object> NetPriority_Item { get; set; }
        public string NetPriority_ItemProp { get; set; }

	    //MigSubnet
        public InArgument<string> MigSubnet { get; set; }
        public string MigSubnet_DisplayArg { get; set; }
        public InArgument<object> MigSubnet_Item { get; set; }
        public string MigSubnet_ItemProp { get; set; }
    
        //Output Properties
	    //MigrationNetworks
        public OutArgument<IEnumerable<Object>> MigrationNetworks { get; set; }
        
        
	    //MigrationNetworksCount
        public OutArgument<int> MigrationNetworksCount { get; set; }
        
        



        public GetMigrationNetworks() :base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetMigrationNetworks_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateNotRequiredNumber(metadata, Activity_ResourceText.GetMigrationNetworks_IP_NetPriority_Label, NetPriority_DisplayArg, NetPriority);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            scriptArguments.Add(new ScriptArgument("NetPriority", NetPriority_ItemProp, typeof(Double?), NetPriority.Get(context), NetPriority.Direction.ToString(), true));
            AddLinkedOjbect("NetPriority", NetPriority_Item.Get(context));

            // MigSubnet is not checked in CacheMetadata, so an empty or unset subnet is passed on
            // as read.
            scriptArguments.Add(new ScriptArgument("MigSubnet", MigSubnet_ItemProp, typeof(string), MigSubnet.Get(context), MigSubnet.Direction.ToString(), true));
            AddLinkedOjbect("MigSubnet", MigSubnet_Item.Get(context));

          
              
              //MigrationNetworks
              scriptArguments.Add(new ScriptArgument("MigrationNetworks", typeof(IEnumerable<Object>), context, MigrationNetworks, false));
              
              //MigrationNetworksCount
              scriptArguments.Add(new ScriptArgument("MigrationNetworksCount", typeof(int), context, MigrationNetworksCount, false));
              
              

            // Result follows the two output entries, which use the output form of ScriptArgument:
            // built from the context and the OutArgument, with false as the last value.
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(scriptArguments);
        }
    }
}
