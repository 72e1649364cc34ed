using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
   /// <summary>
   ///  This activity can add hardware (DVD Drive) to a virtual machine allocated on Microsoft SCVMM. At least one of the following arguments is required. Otherwise, DVD Drive will be added to the virtual machine but will not be connected to any iso file.
   /// </summary>
   public sealed class DVDAdd : ScriptActivity
   {
      public InArgument<string> VMName { get; set; }
      public string VMName_DisplayArg { get; set; }
      public InArgument<object> VMName_Item { get; set; }
      public string VMName_ItemProp { get; set; }
      /// <summary>
      /// Controller numbers are nullable doubles, so a blank field can reach the script as null
      /// rather than as zero.
      /// </summary>
      public InArgument<Nullable<double>> ControllerNumber { get; set; }
      public string ControllerNumber_DisplayArg { get; set; }
      public InArgument<object> ControllerNumber_Item { get; set; }
      public string ControllerNumber_ItemProp { get; set; }
      public InArgument<Nullable<double>> ControllerLocation { get; set; }
      public string ControllerLocation_DisplayArg { get; set; }
      public InArgument<object> ControllerLocation_Item { get; set; }
      public string ControllerLocation_ItemProp { get; set; }
      public InArgument<string> DiskISOPath { get; set; }
      public string DiskISOPath_DisplayArg { get; set; }
      public InArgument<object> DiskISOPath_Item { get; set; }
      public string DiskISOPath_ItemProp { get; set; }

      public DVDAdd() : base()
      {
         this.DisplayName = Activity_ResourceText.DVDAdd_DisplayName;
      }

      /// <summary>
      /// At least one of the ISO path, controller location or controller number must have designer
      /// text. With all three empty, validation fails, even though the script could still add a
      /// drive that is not connected to an ISO.
      /// </summary>
      protected override void CacheMetadata(NativeActivityMetadata metadata)
      {
         base.CacheMetadata(metadata);
         ValidateRequiredString(metadata, Activity_ResourceText.DVDAdd_IP_VMName_Label, VMName_DisplayArg);
         if (String.IsNullOrEmpty(DiskISOPath_DisplayArg)
            && String.IsNullOrEmpty(ControllerLocation_DisplayArg)
            && String.IsNullOrEmpty(ControllerNumber_DisplayArg))
         {
            metadata.AddValidationError(new System.Activities.Validation.ValidationError("Please enter one or all of the following fields: Disk ISO Path, Controller Location, Controller Number"));
         }
         // The number checks run whether or not the field is filled in, since the helper handles
         // the empty, not-required case. The labels here are literal strings, not resource text.
         ValidateNotRequiredNumber(metadata, "Controller Location", ControllerLocation_DisplayArg, ControllerLocation);
         ValidateNotRequiredNumber(metadata, "Controller Number", ControllerNumber_DisplayArg, ControllerNumber);
      }
      /// <summary>
      /// All four inputs are passed even when empty, so the script receives null for any controller
      /// value that was not set.
      /// </summary>
      protected override void Execute(NativeActivityContext context)
      {
         List<ScriptArgument> args = new List<ScriptArgument>();
         // Clear the out variables used by this script to make sure values are different from previous script run
         m_dicRunParameters.Clear();
         args.Add(new ScriptArgument("VMName", VMName_ItemProp, typeof(String),
             VMName.Get(context), VMName.Direction.ToString(), true));
         AddLinkedOjbect("VMName", VMName_Item.Get(context));
         args.Add(new ScriptArgument("ControllerNumber", ControllerNumber_ItemProp, typeof(Nullable<double>),
             ControllerNumber.Get(context), ControllerNumber.Direction.ToString(), true));
         AddLinkedOjbect("ControllerNumber", ControllerNumber_Item.Get(context));
         args.Add(new ScriptArgument("ControllerLocation", ControllerLocation_ItemProp, typeof(Nullable<double>),
             ControllerLocation.Get(context), ControllerLocation.Direction.ToString(), true));
         AddLinkedOjbect("ControllerLocation", ControllerLocation_Item.Get(context));
         args.Add(new ScriptArgument("DiskISOPath", DiskISOPath_ItemProp, typeof(String),
             DiskISOPath.Get(context), DiskISOPath.Direction.ToString(), true));
         AddLinkedOjbect("DiskISOPath", DiskISOPath_Item.Get(context));
         // for calls that have a "ps" option, this will get the return code
         args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
         ExecuteDebug(args); // throw exception if the script fails
      }
   }
}
