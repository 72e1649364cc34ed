/*
 * Defines a workflow activity that passes new settings for a named VM to a script through
 * ScriptActivity. CacheMetadata requires VMName, number-checks four settings and requires at least
 * one other setting to be filled in. Execute then reads every value from the context, registers
 * each item object and appends an int Result argument. Execute clears the inherited run-parameter
 * dictionary before it registers any item object.
 */
using System;
using System.Collections.Generic;

using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;
using System.Management.Automation;

namespace PolicyExecutor
{
    /// <summary>
    /// Most settings come as four members: the typed InArgument value, the _DisplayArg text read
    /// only by validation, an _Item object on the property tab, and the _ItemProp string passed to
    /// ScriptArgument with the value.
    /// </summary>
    public sealed class ModifyVM : ScriptActivity
    {
		public InArgument<string> VMName { get; set; }
		public string VMName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> VMName_Item { get; set; }
		public string VMName_ItemProp { get; set; }

		public InArgument<string> NewName { get; set; }
		public string NewName_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> NewName_Item { get; set; }
		public string NewName_ItemProp { get; set; }

		/// <summary>
		/// AutomaticStartAction, AutomaticStopAction and MemoryOption have no display text or item
		/// members, so validation tests the InArgument itself for null.
		/// </summary>
		public InArgument<string> AutomaticStartAction { get; set; }

		public InArgument<string> AutomaticStopAction { get; set; }

		public InArgument<Nullable<double>> AutomaticStartDelay { get; set; }
		public string AutomaticStartDelay_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> AutomaticStartDelay_Item { get; set; }
		public string AutomaticStartDelay_ItemProp { get; set; }

		public InArgument<string> MemoryOption { get; set; }

		public InArgument<Nullable<double>> MaxMemory { get; set; }
		public string MaxMemory_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> MaxMemory_Item { get; set; }
		public string MaxMemory_ItemProp { get; set; }

		public InArgument<Nullable<double>> MinMemory { get; set; }
		public string MinMemory_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> MinMemory_Item { get; set; }
		public string MinMemory_ItemProp { get; set; }

		public InArgument<string> Notes { get; set; }
		public string Notes_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> Notes_Item { get; set; }
		public string Notes_ItemProp { get; set; }

		public InArgument<Nullable<double>> ProcessorCount { get; set; }
		public string ProcessorCount_DisplayArg { get; set; }
		[PropertyTab]
		public InArgument<object> ProcessorCount_Item { get; set; }
		public string ProcessorCount_ItemProp { get; set; }

        public InArgument<string> SnapshotFileLocation { get; set; }
        public string SnapshotFileLocation_DisplayArg { get; set; }
        [PropertyTab]
        public InArgument<object> SnapshotFileLocation_Item { get; set; }
        public string SnapshotFileLocation_ItemProp { get; set; }

        public InArgument<string> SmartPagingFilePath { get; set; }
        public string SmartPagingFilePath_DisplayArg { get; set; }
        [PropertyTab]
        public InArgument<object> SmartPagingFilePath_Item { get; set; }
        public string SmartPagingFilePath_ItemProp { get; set; }

        public ModifyVM()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ModifyVM_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base registration runs first. The checks after it see only designer text and
            // argument objects, because no execution context exists at this point.
            base.CacheMetadata(metadata);

			// Check required fields
			ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.ModifyVM_IP_VMName_Label, VMName_DisplayArg);

			// Check Not Required fields which can not be empty if have a value
			ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.ModifyVM_IP_AutomaticStartDelay_Label, AutomaticStartDelay_DisplayArg, AutomaticStartDelay);
			// Number checks cover only the four Nullable<double> settings, and each call gets both
			// the display text and the argument.
			ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.ModifyVM_IP_MaxMemory_Label, MaxMemory_DisplayArg, MaxMemory);
			ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.ModifyVM_IP_MinMemory_Label, MinMemory_DisplayArg, MinMemory);
			// After this, the at-least-one test runs; VMName is not part of it. With only VMName
			// filled, every clause is true and one error is added. Typing any Notes text, or
			// binding MemoryOption to any expression, makes the test false.
			ValidateNotRequiredNumber(metadata, GVCommon.Activity_ResourceText.ModifyVM_IP_ProcessorCount_Label, ProcessorCount_DisplayArg, ProcessorCount);

			// At least one parameter should have value
			if (string.IsNullOrEmpty(NewName_DisplayArg) && AutomaticStartAction == null && AutomaticStopAction == null && MemoryOption == null && string.IsNullOrEmpty(AutomaticStartDelay_DisplayArg) 
				&& string.IsNullOrEmpty(MaxMemory_DisplayArg) && string.IsNullOrEmpty(MinMemory_DisplayArg) && string.IsNullOrEmpty(Notes_DisplayArg) && string.IsNullOrEmpty(ProcessorCount_DisplayArg) && string.IsNullOrEmpty(SnapshotFileLocation_DisplayArg)
                && string.IsNullOrEmpty(SmartPagingFilePath_DisplayArg))
                metadata.AddValidationError(new ValidationError(GVCommon.ResourceText.Activities_Cache_ModifyVM));
		}

        /// <summary>
        /// The at-least-one rule is not checked again at run time; it holds only through
        /// validation.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> _arguments = new List<ScriptArgument>();
            // Clearing happens before any AddLinkedOjbect call, so entries from an earlier
            // execution of this same activity object do not carry over.
            m_dicRunParameters.Clear();

			// Each input carries its name, declared type, the In direction text and true. Its item
			// object is registered under the same name string.
			_arguments.Add( new ScriptArgument( "VMName", VMName_ItemProp, typeof(string), VMName.Get( context ), VMName.Direction.ToString( ), true) );
			AddLinkedOjbect("VMName", VMName_Item.Get(context));
			_arguments.Add( new ScriptArgument( "NewName", NewName_ItemProp, typeof(string), NewName.Get( context ), NewName.Direction.ToString( ), true) );
			AddLinkedOjbect("NewName", NewName_Item.Get(context));
			// Settings without item members use the overload with no item property and get no
			// AddLinkedOjbect call.
			_arguments.Add( new ScriptArgument( "AutomaticStartAction", typeof(string), AutomaticStartAction.Get( context ), AutomaticStartAction.Direction.ToString( ), true) );
			_arguments.Add( new ScriptArgument( "AutomaticStopAction", typeof(string), AutomaticStopAction.Get( context ), AutomaticStopAction.Direction.ToString( ), true) );
			_arguments.Add( new ScriptArgument( "AutomaticStartDelay", AutomaticStartDelay_ItemProp, typeof(Nullable<double>), AutomaticStartDelay.Get( context ), AutomaticStartDelay.Direction.ToString( ), true) );
			AddLinkedOjbect("AutomaticStartDelay", AutomaticStartDelay_Item.Get(context));
			_arguments.Add( new ScriptArgument( "MemoryOption", typeof(string), MemoryOption.Get( context ), MemoryOption.Direction.ToString( ), true) );
			_arguments.Add( new ScriptArgument( "MaxMemory", MaxMemory_ItemProp, typeof(Nullable<double>), MaxMemory.Get( context ), MaxMemory.Direction.ToString( ), true) );
			AddLinkedOjbect("MaxMemory", MaxMemory_Item.Get(context));
			_arguments.Add( new ScriptArgument( "MinMemory", MinMemory_ItemProp, typeof(Nullable<double>), MinMemory.Get( context ), MinMemory.Direction.ToString( ), true) );
			AddLinkedOjbect("MinMemory", MinMemory_Item.Get(context));
			_arguments.Add( new ScriptArgument( "Notes", Notes_ItemProp, typeof(string), Notes.Get( context ), Notes.Direction.ToString( ), true) );
			AddLinkedOjbect("Notes", Notes_Item.Get(context));
			_arguments.Add( new ScriptArgument( "ProcessorCount", ProcessorCount_ItemProp, typeof(Nullable<double>), ProcessorCount.Get( context ), ProcessorCount.Direction.ToString( ), true) );
			AddLinkedOjbect("ProcessorCount", ProcessorCount_Item.Get(context));
            _arguments.Add(new ScriptArgument("SnapshotFileLocation", SnapshotFileLocation_ItemProp, typeof(string), SnapshotFileLocation.Get(context), SnapshotFileLocation.Direction.ToString(), true));
            AddLinkedOjbect("SnapshotFileLocation", SnapshotFileLocation_Item.Get(context));
            _arguments.Add(new ScriptArgument("SmartPagingFilePath", SmartPagingFilePath_ItemProp, typeof(string), SmartPagingFilePath.Get(context), SmartPagingFilePath.Direction.ToString(), true));
            AddLinkedOjbect("SmartPagingFilePath", SmartPagingFilePath_Item.Get(context));

            // Result is the only argument built from the context and the Result property instead
            // of a value, and the only one flagged false.
            _arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(_arguments);
        }
	}
}
