using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
   /// <summary>
   ///  Create snapshot (checkpoint) on the given virtual machine located on the PowerShell Plugin Server.
   /// </summary>
   public sealed class CreateSnapshot : ScriptActivity
   {
      public CreateSnapshot() : base()
      {
         this.DisplayName = Activity_ResourceText.CreateSnapshot_DisplayName;
      }
      /// <summary>
      /// Both VMName and SnapshotName are treated as required by CacheMetadata, although neither
      /// carries RequiredArgument.
      /// </summary>
      public InArgument<string> VMName { get; set; }
      public string VMName_DisplayArg { get; set; }
      public InArgument<object> VMName_Item { get; set; }
      public string VMName_ItemProp { get; set; }
      public InArgument<string> SnapshotName { get; set; }
      public string SnapshotName_DisplayArg { get; set; }
      public InArgument<object> SnapshotName_Item { get; set; }
      public string SnapshotName_ItemProp { get; set; }

      /// <summary>
      /// An empty VMName or SnapshotName text adds a validation error, so an activity missing
      /// either one cannot run.
      /// </summary>
      protected override void CacheMetadata(NativeActivityMetadata metadata)
      {
         base.CacheMetadata(metadata);
         ValidateRequiredString(metadata, Activity_ResourceText.CreateSnapshot_IP_VMName_Label, VMName_DisplayArg);
         ValidateRequiredString(metadata, Activity_ResourceText.CreateSnapshot_IP_SnapshotName_Label, SnapshotName_DisplayArg);
      }
      /// <summary>
      /// Only inputs and Result are passed. This activity returns no objects other than the return
      /// code.
      /// </summary>
      protected override void Execute(NativeActivityContext context)
      {
         List<ScriptArgument> args = new List<ScriptArgument>();
         // Clear the out variables used by this script to make sure values are different from previous script run
         m_dicRunParameters.Clear();
         args.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(String),
             VMName.Get(context), VMName.Direction.ToString(), true));
         AddLinkedOjbect("VMName", VMName_Item.Get(context));
         args.Add(new ScriptArgument("SnapshotName", SnapshotName_ItemProp, typeof(String),
             SnapshotName.Get(context), SnapshotName.Direction.ToString(), true));
         AddLinkedOjbect("SnapshotName", SnapshotName_Item.Get(context));
         // for calls that have a "ps" option, this will get the return code
         args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
         ExecuteDebug(args); // throw exception if the script fails
      }
   }
}
