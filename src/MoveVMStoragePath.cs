/*
 * Defines a workflow activity that moves a virtual machine's storage, as chosen by MoveOption. The
 * move goes either to one destination path or to separate paths for the VM files, snapshots and
 * smart paging file. The constructor defaults MoveOption to "Same" and KeepCopyOnSource to false.
 * CacheMetadata requires the VM name and then checks whichever path fields fit the option's
 * expression text. Execute adds every input in a fixed order, registers linked items for the
 * four-part inputs, appends Result and hands the list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Presentation;

namespace PolicyExecutor
{
    public sealed class MoveVMStoragePath : ScriptActivity
    {

        public InArgument<string> VMName { get; set; }
        public string VMName_DisplayArg { get; set; }
        public InArgument<object> VMName_Item { get; set; }
        public string VMName_ItemProp { get; set; }


        /// <summary>
        /// Workflow validation reports this argument if it is unbound; CacheMetadata compares its
        /// expression text with "Same" and "Separate" to decide which path fields must be filled.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> MoveOption { get; set; }

        public InArgument<string> DestinationPath { get; set; }
        public string DestinationPath_DisplayArg { get; set; }
        public InArgument<object> DestinationPath_Item { get; set; }
        public string DestinationPath_ItemProp { get; set; }


        public InArgument<string> SnapshotFilePath { get; set; }
        public string SnapshotFilePath_DisplayArg { get; set; }
        public InArgument<object> SnapshotFilePath_Item { get; set; }
        public string SnapshotFilePath_ItemProp { get; set; }


        public InArgument<string> SmartPagingFilePath { get; set; }
        public string SmartPagingFilePath_DisplayArg { get; set; }
        public InArgument<object> SmartPagingFilePath_Item { get; set; }
        public string SmartPagingFilePath_ItemProp { get; set; }


        public InArgument<string> VirtualMachinePath { get; set; }
        public string VirtualMachinePath_DisplayArg { get; set; }
        public InArgument<object> VirtualMachinePath_Item { get; set; }
        public string VirtualMachinePath_ItemProp { get; set; }

        
        /// <summary>
        /// A plain Boolean input with no display text or linked item, passed on without any check.
        /// </summary>
        public InArgument<Boolean> KeepCopyOnSource { get; set; }
        
        

        public MoveVMStoragePath() :base()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.MoveVMStoragePath_DisplayName;

            this.KeepCopyOnSource = false;
            // The string constant becomes an InArgument here, so a new activity starts in "Same"
            // mode and is flagged until DestinationPath is filled.
            this.MoveOption = "Same";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString   (metadata, Activity_ResourceText.MoveVMStoragePath_IP_VMName_Label,VMName_DisplayArg);
            // Checks the expression text, not a runtime value: with "Same", an empty
            // DestinationPath_DisplayArg raises the first error, and the other path fields are not
            // looked at in this mode.
            if (MoveOption != null && "Same".Equals(MoveOption.Expression.ToString()) && string.IsNullOrEmpty(DestinationPath_DisplayArg))
            {
                metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_Cache_MoveVMStorage1));
            }

            // With "Separate", one filled field among the smart paging, VM and snapshot paths is
            // enough; for example, setting only SnapshotFilePath_DisplayArg passes. Option text
            // other than these two gets neither check.
            if (MoveOption != null && "Separate".Equals(MoveOption.Expression.ToString()) 
                && string.IsNullOrEmpty(SmartPagingFilePath_DisplayArg)
                && string.IsNullOrEmpty(VirtualMachinePath_DisplayArg)
                && string.IsNullOrEmpty(SnapshotFilePath_DisplayArg))
            {
                metadata.AddValidationError(new System.Activities.Validation.ValidationError(ResourceText.Activities_Cache_MoveVMStorage2));
            }

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // All four path inputs are added whatever MoveOption says; the option changes only
            // validation, not which entries are sent.
            scriptArguments.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(string), VMName.Get(context), VMName.Direction.ToString(), true));
            AddLinkedOjbect("VMName", VMName_Item.Get(context));
          
              
              //MoveOption
              scriptArguments.Add(new ScriptArgument("MoveOption", typeof(string), MoveOption.Get(context), MoveOption.Direction.ToString(), true));
              
              //DestinationPath
              scriptArguments.Add(new ScriptArgument("DestinationPath", DestinationPath_ItemProp, typeof(string), DestinationPath.Get(context), DestinationPath.Direction.ToString(), true));
              AddLinkedOjbect("DestinationPath", DestinationPath_Item.Get(context));
              
              //SnapshotFilePath
              scriptArguments.Add(new ScriptArgument("SnapshotFilePath", SnapshotFilePath_ItemProp, typeof(string), SnapshotFilePath.Get(context), SnapshotFilePath.Direction.ToString(), true));
              AddLinkedOjbect("SnapshotFilePath", SnapshotFilePath_Item.Get(context));
              
              //SmartPagingFilePath
              scriptArguments.Add(new ScriptArgument("SmartPagingFilePath", SmartPagingFilePath_ItemProp, typeof(string), SmartPagingFilePath.Get(context), SmartPagingFilePath.Direction.ToString(), true));
              AddLinkedOjbect("SmartPagingFilePath", SmartPagingFilePath_Item.Get(context));
              
              //VirtualMachinePath
              scriptArguments.Add(new ScriptArgument("VirtualMachinePath", VirtualMachinePath_ItemProp, typeof(string), VirtualMachinePath.Get(context), VirtualMachinePath.Direction.ToString(), true));
              AddLinkedOjbect("VirtualMachinePath", VirtualMachinePath_Item.Get(context));
              
              //KeepCopyOnSource
              scriptArguments.Add(new ScriptArgument("KeepCopyOnSource", typeof(Boolean), KeepCopyOnSource.Get(context), KeepCopyOnSource.Direction.ToString(), true));
              
              

            // MoveOption and KeepCopyOnSource are added without an ItemProp or linked item among
            // the inputs; Result is appended last.
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(scriptArguments);
        }
    }
}
