/*
 * Defines a workflow activity with no inputs that reports properties of a host through 23 output
 * arguments: paths, names, MAC and Fibre Channel ranges, migration settings, processor and memory
 * figures, and three collections of objects. CacheMetadata only calls the base version, so there
 * is no design-time validation of its own. Execute clears m_dicRunParameters and builds one
 * ScriptArgument per output from its name, declared type, the context and the OutArgument. It then
 * appends the int Result entry and hands the whole list to ExecuteDebug. The entries follow the
 * order in which the properties are declared.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Presentation;

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed and derived from ScriptActivity, like the other activities here; it has no
    /// InArgument, so nothing is passed to AddLinkedOjbect and there are no ItemProp values.
    /// </summary>
    public sealed class GetHostInformation : ScriptActivity
    {


        //Output Properties
	    //VirtualHardDiskPath
	    public OutArgument<string> VirtualHardDiskPath { get; set; }
        
	    //VirtualMachinePath
        public OutArgument<string> VirtualMachinePath { get; set; }
        
	    //FullyQualifiedDomainName
        public OutArgument<string> FullyQualifiedDomainName { get; set; }
        
	    //Name
        public OutArgument<string> Name { get; set; }
        
	    //MacAddressMinimum
        public OutArgument<string> MacAddressMinimum { get; set; }
        
	    //MacAddressMaximum
        public OutArgument<string> MacAddressMaximum { get; set; }
        
	    //MaximumStorageMigrations
        public OutArgument<int> MaximumStorageMigrations { get; set; }
        
	    //MaximumVirtualMachineMigrations
        public OutArgument<int> MaximumVirtualMachineMigrations { get; set; }
        
	    //VirtualMachineMigrationEnabled
        public OutArgument<Boolean> VirtualMachineMigrationEnabled { get; set; }
        
	    //VirtualMachineMigrationAuthenticationType
        public OutArgument<string> VirtualMachineMigrationAuthenticationType { get; set; }

	    //UseAnyNetworkForMigration
        public OutArgument<Boolean> UseAnyNetworkForMigration { get; set; }
        
	    //FibreChannelWwnn
        public OutArgument<string> FibreChannelWwnn { get; set; }
        
	    //FibreChannelWwpnMaximum
        public OutArgument<string> FibreChannelWwpnMaximum { get; set; }
        
	    //FibreChannelWwpnMinimum
        public OutArgument<string> FibreChannelWwpnMinimum { get; set; }

	    //LogicalProcessorCount
        public OutArgument<int> LogicalProcessorCount { get; set; }
        
	    //MemoryCapacity
        public OutArgument<int> MemoryCapacity { get; set; }
        
	    //ResourceMeteringSaveInterval
        public OutArgument<DateTime> ResourceMeteringSaveInterval { get; set; }

	    //NumaSpanningEnabled
        public OutArgument<Boolean> NumaSpanningEnabled { get; set; }
       
	    //IovSupport
        public OutArgument<Boolean> IovSupport { get; set; }

	    //InternalNetworkAdapters
        public OutArgument<IEnumerable<Object>> InternalNetworkAdapters { get; set; }
        
	    //ExternalNetworkAdapters
        public OutArgument<IEnumerable<Object>> ExternalNetworkAdapters { get; set; }
        
	    //IovSupportReasons
        public OutArgument<IEnumerable<Object>> IovSupportReasons { get; set; }
        
	    //ComputerName
        public OutArgument<string> ComputerName { get; set; }
        
        



        /// <summary>
        /// Chained to the base constructor, it sets only the display name; every property is an
        /// output, so there are no input defaults to assign.
        /// </summary>
        public GetHostInformation() :base()
        {
            // The caption shown in the designer comes from the shared resource text, so renaming
            // it means changing that resource, not this line.
            this.DisplayName = GVCommon.Activity_ResourceText.GetHostInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // In Windows Workflow Foundation the base NativeActivity.CacheMetadata finds public
            // Argument properties by reflection. Each OutArgument above is registered here without
            // being listed, so declaring a new property is enough for the runtime to know it.
            base.CacheMetadata(metadata);

        }

        /// <summary>
        /// Every entry uses the output form of ScriptArgument: name, type, context, the
        /// OutArgument, and false as the last value. The activities that take inputs use a
        /// different form, ending in true.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // A fresh list for each run; it ends up holding 24 entries, the 23 outputs followed by
            // Result.
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            // Cleared even though this activity adds no linked objects, so nothing left from an
            // earlier run of this instance stays in it.
            m_dicRunParameters.Clear();

              //VirtualHardDiskPath
              scriptArguments.Add(new ScriptArgument("VirtualHardDiskPath", typeof(string), context, VirtualHardDiskPath, false));
              
              //VirtualMachinePath
              scriptArguments.Add(new ScriptArgument("VirtualMachinePath", typeof(string), context, VirtualMachinePath, false));
              
              //FullyQualifiedDomainName
              scriptArguments.Add(new ScriptArgument("FullyQualifiedDomainName", typeof(string), context, FullyQualifiedDomainName, false));
              
              //Name
              scriptArguments.Add(new ScriptArgument("Name", typeof(string), context, Name, false));
              
              //MacAddressMinimum
              scriptArguments.Add(new ScriptArgument("MacAddressMinimum", typeof(string), context, MacAddressMinimum, false));
              
              //MacAddressMaximum
              scriptArguments.Add(new ScriptArgument("MacAddressMaximum", typeof(string), context, MacAddressMaximum, false));
              
              //MaximumStorageMigrations
              scriptArguments.Add(new ScriptArgument("MaximumStorageMigrations", typeof(int), context, MaximumStorageMigrations, false));
              
              //MaximumVirtualMachineMigrations
              scriptArguments.Add(new ScriptArgument("MaximumVirtualMachineMigrations", typeof(int), context, MaximumVirtualMachineMigrations, false));
              
              //VirtualMachineMigrationEnabled
              scriptArguments.Add(new ScriptArgument("VirtualMachineMigrationEnabled", typeof(Boolean), context, VirtualMachineMigrationEnabled, false));
              
              //VirtualMachineMigrationAuthenticationType
              scriptArguments.Add(new ScriptArgument("VirtualMachineMigrationAuthenticationType", typeof(string), context, VirtualMachineMigrationAuthenticationType, false));
              
              //UseAnyNetworkForMigration
              scriptArguments.Add(new ScriptArgument("UseAnyNetworkForMigration", typeof(Boolean), context, UseAnyNetworkForMigration, false));
              
              //FibreChannelWwnn
              scriptArguments.Add(new ScriptArgument("FibreChannelWwnn", typeof(string), context, FibreChannelWwnn, false));
              
              //FibreChannelWwpnMaximum
              scriptArguments.Add(new ScriptArgument("FibreChannelWwpnMaximum", typeof(string), context, FibreChannelWwpnMaximum, false));
              
              //FibreChannelWwpnMinimum
              scriptArguments.Add(new ScriptArgument("FibreChannelWwpnMinimum", typeof(string), context, FibreChannelWwpnMinimum, false));
              
              //LogicalProcessorCount
              scriptArguments.Add(new ScriptArgument("LogicalProcessorCount", typeof(int), context, LogicalProcessorCount, false));
              
              //MemoryCapacity
              scriptArguments.Add(new ScriptArgument("MemoryCapacity", typeof(int), context, MemoryCapacity, false));
              
              //ResourceMeteringSaveInterval
              scriptArguments.Add(new ScriptArgument("ResourceMeteringSaveInterval", typeof(DateTime), context, ResourceMeteringSaveInterval, false));
              
              //NumaSpanningEnabled
              scriptArguments.Add(new ScriptArgument("NumaSpanningEnabled", typeof(Boolean), context, NumaSpanningEnabled, false));
              
              //IovSupport
              scriptArguments.Add(new ScriptArgument("IovSupport", typeof(Boolean), context, IovSupport, false));
              
              //InternalNetworkAdapters
              scriptArguments.Add(new ScriptArgument("InternalNetworkAdapters", typeof(IEnumerable<Object>), context, InternalNetworkAdapters, false));
              
              //ExternalNetworkAdapters
              scriptArguments.Add(new ScriptArgument("ExternalNetworkAdapters", typeof(IEnumerable<Object>), context, ExternalNetworkAdapters, false));
              
              //IovSupportReasons
              scriptArguments.Add(new ScriptArgument("IovSupportReasons", typeof(IEnumerable<Object>), context, IovSupportReasons, false));
              
              //ComputerName
              scriptArguments.Add(new ScriptArgument("ComputerName", typeof(string), context, ComputerName, false));
              
              

            // Result is appended after all named outputs, so it stays the last entry, as in the
            // other activities. When adding an output, keep its name string and typeof type in
            // step with the matching property, as each of the 23 entries above does; for example,
            // MemoryCapacity is declared OutArgument<int> and passed with typeof(int).
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // ExecuteDebug receives the complete list once; no output value is read back in this
            // method.
            ExecuteDebug(scriptArguments);
        }
    }
}
