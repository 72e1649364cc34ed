using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
   /// <summary>
   ///  Add a storage path to Virtual Machine Manager located on the PowerShell Plugin Server.
   /// </summary>
   public sealed class AddVMStoragePath : ScriptActivity
   {
      /// <summary>
      /// Path and ResourcePoolName are optional in the binding but are required as designer text in
      /// CacheMetadata.
      /// </summary>
      public InArgument<string> Path { get; set; }
      public string Path_DisplayArg { get; set; }
      public InArgument<object> Path_Item { get; set; }
      public string Path_ItemProp { get; set; }
      public InArgument<string> ResourcePoolName { get; set; }
      public string ResourcePoolName_DisplayArg { get; set; }
      public InArgument<object> ResourcePoolName_Item { get; set; }
      public string ResourcePoolName_ItemProp { get; set; }
      /// <summary>
      /// ResourcePoolType is the only input without linked-object support, so it is passed only as
      /// a value with no _ItemProp.
      /// </summary>
      [RequiredArgument]
      public InArgument<string> ResourcePoolType { get; set; }

      public AddVMStoragePath() : base()
      {
         this.DisplayName = Activity_ResourceText.AddVMStoragePath_DisplayName;
      }
      /// <summary>
      /// Both string inputs must have designer text, which gives a validation error at design time
      /// rather than a failure when the script runs.
      /// </summary>
      protected override void CacheMetadata(NativeActivityMetadata metadata)
      {
         base.CacheMetadata(metadata);
         ValidateRequiredString(metadata, Activity_ResourceText.AddVMStoragePath_IP_Path_Label, Path_DisplayArg);
         ValidateRequiredString(metadata, Activity_ResourceText.AddVMStoragePath_IP_ResourcePoolName_Label, ResourcePoolName_DisplayArg);
      }
      /// <summary>
      /// The arguments are built in declaration order, and each linked object is registered right
      /// after its value.
      /// </summary>
      protected override void Execute(NativeActivityContext context)
      {
         List<ScriptArgument> args = new List<ScriptArgument>();
         // Clear the out variables used by this script to make sure values are different from previous script run
         m_dicRunParameters.Clear();
         args.Add(new ScriptArgument("Path", Path_ItemProp, typeof(String),
             Path.Get(context), Path.Direction.ToString(), true));
         AddLinkedOjbect("Path", Path_Item.Get(context));
         args.Add(new ScriptArgument("ResourcePoolName", ResourcePoolName_ItemProp, typeof(String),
             ResourcePoolName.Get(context), ResourcePoolName.Direction.ToString(), true));
         AddLinkedOjbect("ResourcePoolName", ResourcePoolName_Item.Get(context));
         args.Add(new ScriptArgument("ResourcePoolType", typeof(String),
             ResourcePoolType.Get(context), ResourcePoolType.Direction.ToString(), true));
         // for calls that have a "ps" option, this will get the return code
         args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
         ExecuteDebug(args); // throw exception if the script fails
      }
   }
}
