/*
 * Defines a workflow activity that passes Name, Details, Severity, Source and Category to a script
 * and receives matching events through the Event output. CacheMetadata checks the display text of
 * Name and Details when the workflow is validated, while Execute runs when the workflow runs.
 * Execute clears the shared run-parameter dictionary, builds one ScriptArgument per input,
 * registers each input's linked item, adds the Event and Result outputs, and hands the list to
 * ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
   /// <summary>
   ///  This activity will allow you to search for Events in the PrileFen server. 
   /// </summary>
   public sealed class PrileFenEvent : ScriptActivity
   {
      public PrileFenEvent() : base()
      {
         this.DisplayName = Activity_ResourceText.PrileFenEvent_DisplayName;
      }
      /// <summary>
      /// Each input comes as a group: the bound argument, its _DisplayArg text, an _Item object
      /// registered as the linked object under the same name, and an _ItemProp string passed into
      /// the ScriptArgument.
      /// </summary>
      public InArgument<string> Name { get; set; }
      public string Name_DisplayArg { get; set; }
      public InArgument<object> Name_Item { get; set; }
      public string Name_ItemProp { get; set; }
      public InArgument<string> Details { get; set; }
      public string Details_DisplayArg { get; set; }
      public InArgument<object> Details_Item { get; set; }
      public string Details_ItemProp { get; set; }
      /// <summary>
      /// Severity has no _DisplayArg, _Item or _ItemProp companions, so Execute uses the shorter
      /// ScriptArgument overload for it and links no object.
      /// </summary>
      [RequiredArgument]
      public InArgument<string> Severity { get; set; }
      [RequiredArgument]
      public InArgument<string> Source { get; set; }
      public string Source_DisplayArg { get; set; }
      public InArgument<object> Source_Item { get; set; }
      public string Source_ItemProp { get; set; }
      [RequiredArgument]
      public InArgument<string> Category { get; set; }
      public string Category_DisplayArg { get; set; }
      public InArgument<object> Category_Item { get; set; }
      public string Category_ItemProp { get; set; }
      public OutArgument<IEnumerable<object>> Event { get; set; }

      protected override void CacheMetadata(NativeActivityMetadata metadata)
      {
         base.CacheMetadata(metadata);
         // Name and Details carry no RequiredArgument attribute, so their presence is checked here
         // through their display text.
         ValidateRequiredString(metadata, Activity_ResourceText.PrileFenEvent_IP_Name_Label, Name_DisplayArg);
         ValidateRequiredString(metadata, Activity_ResourceText.PrileFenEvent_IP_Details_Label, Details_DisplayArg);
      }
      protected override void Execute(NativeActivityContext context)
      {
         List<ScriptArgument> args = new List<ScriptArgument>();
         // Clear the out variables used by this script to make sure values are different from previous script run
         m_dicRunParameters.Clear();
         args.Add(new ScriptArgument("Name", Name_ItemProp, typeof(String),
             Name.Get(context), Name.Direction.ToString(), true));
         AddLinkedOjbect("Name", Name_Item.Get(context));
         args.Add(new ScriptArgument("Details", Details_ItemProp, typeof(String),
             Details.Get(context), Details.Direction.ToString(), true));
         AddLinkedOjbect("Details", Details_Item.Get(context));
         args.Add(new ScriptArgument("Severity", typeof(String),
             Severity.Get(context), Severity.Direction.ToString(), true));
         args.Add(new ScriptArgument("Source", Source_ItemProp, typeof(String),
             Source.Get(context), Source.Direction.ToString(), true));
         AddLinkedOjbect("Source", Source_Item.Get(context));
         args.Add(new ScriptArgument("Category", Category_ItemProp, typeof(String),
             Category.Get(context), Category.Direction.ToString(), true));
         AddLinkedOjbect("Category", Category_Item.Get(context));
         // The results formatter gets seven field names, Name through Date, and the type name
         // "object"; adding or renaming an event field means changing this list.
         args.Add(new ScriptArgument("Event", typeof(IEnumerable<object>), context, Event, false,
             new ResultsFormatterDic(new List<string> { "Name", "Details", "Severity", "EntryType", "Source", "Category", "Date" }, "object")));
         // for calls that have a "ps" option, this will get the return code
         args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
         ExecuteDebug(args); // throw exception if the script fails
      }
   }
}
