using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
   /// <summary>
   ///  This activity can delete hardware (DVD Drive) from a virtual machine allocated on Microsoft SCVMM. At least one of the following arguments is required. Otherwise, script will check if Delete All mode is ON, only then DVD drive will be deleted from the VM.
   /// </summary>
   public sealed class DVDDelete : ScriptActivity
   {
      public DVDDelete() : base()
      {
         this.DisplayName = Activity_ResourceText.DVDDelete_DisplayName;
         // DeleteAll defaults to false, which makes the check in CacheMetadata require a
         // controller field unless the user turns it on.
         this.DeleteAll = false;
      }
      public InArgument<string> VMName { get; set; }
      public string VMName_DisplayArg { get; set; }
      public InArgument<object> VMName_Item { get; set; }
      public string VMName_ItemProp { get; set; }
      public InArgument<Nullable<double>> ControllerNumber { get; set; }
      public string ControllerNumber_DisplayArg { get; set; }
      public InArgument<object> ControllerNumber_Item { get; set; }
      public string ControllerNumber_ItemProp { get; set; }
      public InArgument<Nullable<double>> ControllerLocation { get; set; }
      public string ControllerLocation_DisplayArg { get; set; }
      public InArgument<object> ControllerLocation_Item { get; set; }
      public string ControllerLocation_ItemProp { get; set; }
      public InArgument<bool> DeleteAll { get; set; }
      /// <summary>
      /// Unlike the other _DisplayArg properties, this one is a bool, not the designer text.
      /// </summary>
      public bool DeleteAll_DisplayArg { get; set; }
      public InArgument<object> DeleteAll_Item { get; set; }
      public string DeleteAll_ItemProp { get; set; }

      /// <summary>
      /// CacheMetadata needs controller number or location text only when DeleteAll is the literal
      /// False. It compares the expression's ToString with "False", so a DeleteAll bound to a
      /// variable or other expression skips this check.
      /// </summary>
      protected override void CacheMetadata(NativeActivityMetadata metadata)
      {
         base.CacheMetadata(metadata);
         ValidateRequiredString(metadata, Activity_ResourceText.DVDDelete_IP_VMName_Label, VMName_DisplayArg);
         ValidateNotRequiredNumber(metadata, Activity_ResourceText.DVDDelete_IP_ControllerNumber_Label, ControllerNumber_DisplayArg, ControllerNumber);
         ValidateNotRequiredNumber(metadata, Activity_ResourceText.DVDDelete_IP_ControllerLocation_Label, ControllerLocation_DisplayArg, ControllerLocation);
         if (DeleteAll != null && ("False".Equals(DeleteAll.Expression.ToString())) && (String.IsNullOrEmpty(ControllerLocation_DisplayArg)
            && String.IsNullOrEmpty(ControllerNumber_DisplayArg)))
         {
            metadata.AddValidationError(new System.Activities.Validation.ValidationError("Please enter one or both of the following fields: Controller Location, Controller Number"));
         }
      }
      /// <summary>
      /// DeleteAll is passed as a bool together with its linked object, which lets the script
      /// decide whether to remove every drive.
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
         args.Add(new ScriptArgument("DeleteAll", DeleteAll_ItemProp, typeof(bool),
             DeleteAll.Get(context), DeleteAll.Direction.ToString(), true));
         AddLinkedOjbect("DeleteAll", DeleteAll_Item.Get(context));
         // for calls that have a "ps" option, this will get the return code
         args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
         ExecuteDebug(args); // throw exception if the script fails
      }
   }
}
