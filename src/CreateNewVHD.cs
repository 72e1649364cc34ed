using System;
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using GVCommon;
using log4net;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that creates a new virtual disk file of the chosen type, with optional size,
    /// block size, sector sizes, parent and source disk.
    /// </summary>
    public sealed class CreateNewVHD : ScriptActivity
    {   	
        public InArgument<string> VHDPath { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VHDPath_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VHDPath_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VHDPath_ItemProp { get; set; }
        public InArgument<string> ParentPath { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string ParentPath_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> ParentPath_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string ParentPath_ItemProp { get; set; }
        [RequiredArgument]
        public InArgument<string> VHDType { get; set; }
        public InArgument<string> BlockSizeBytes { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string BlockSizeBytes_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> BlockSizeBytes_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string BlockSizeBytes_ItemProp { get; set; }
        /// <summary>
        /// The two sector sizes have no designer display or linked item and are passed as plain
        /// strings.
        /// </summary>
        public InArgument<string> LogicalSectorSizeBytes { get; set; }
        public InArgument<string> PhysicalsectorSizeBytes { get; set; }
        public InArgument<string> SizeBytes { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string SizeBytes_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> SizeBytes_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string SizeBytes_ItemProp { get; set; }
        public InArgument<string> VHDSourceDisk { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VHDSourceDisk_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VHDSourceDisk_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VHDSourceDisk_ItemProp { get; set; }

        public CreateNewVHD() : base()
        {
            DisplayName = Activity_ResourceText.CreateNewVHD_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) { 
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.CreateNewVHD_IP_VHDPath_Label, this.VHDPath_DisplayArg);
            // A parent path is required only for a differencing disk. The check compares the
            // literal expression text, so it fires only when VHDType is set to the exact constant
            // "Differencing", not when the type comes from a variable or expression.
            if (VHDType != null && "Differencing".Equals(VHDType.Expression.ToString())) {
                ValidateRequiredString(metadata, Activity_ResourceText.CreateNewVHD_IP_ParentPath_Label, ParentPath_DisplayArg);
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArguments.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(string), VHDPath.Get(context), VHDPath.Direction.ToString(), true));
            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));
            lstArguments.Add(new ScriptArgument("ParentPath", ParentPath_ItemProp, typeof(string), ParentPath.Get(context), ParentPath.Direction.ToString(), true));
            AddLinkedOjbect("ParentPath", ParentPath_Item.Get(context));
            // VHDType is a required argument, so it is bound by the time Execute runs.
            lstArguments.Add(new ScriptArgument("VHDType", typeof(string), VHDType.Get(context), VHDType.Direction.ToString(), true));
            lstArguments.Add(new ScriptArgument("BlockSizeBytes", BlockSizeBytes_ItemProp, typeof(string), BlockSizeBytes.Get(context), BlockSizeBytes.Direction.ToString(), true));
            AddLinkedOjbect("BlockSizeBytes", BlockSizeBytes_Item.Get(context));
            lstArguments.Add(new ScriptArgument("LogicalSectorSizeBytes", typeof(string), LogicalSectorSizeBytes.Get(context), LogicalSectorSizeBytes.Direction.ToString(), true));
            // The script parameter is "PhysicalSectorSizeBytes" with a capital S although the
            // property is spelled PhysicalsectorSizeBytes; the runner sees only the string name.
            lstArguments.Add(new ScriptArgument("PhysicalSectorSizeBytes", typeof(string), PhysicalsectorSizeBytes.Get(context), PhysicalsectorSizeBytes.Direction.ToString(), true));
            lstArguments.Add(new ScriptArgument("SizeBytes", SizeBytes_ItemProp, typeof(string), SizeBytes.Get(context), SizeBytes.Direction.ToString(), true));
            AddLinkedOjbect("SizeBytes", SizeBytes_Item.Get(context));
            lstArguments.Add(new ScriptArgument("VHDSourceDisk", VHDSourceDisk_ItemProp, typeof(string), VHDSourceDisk.Get(context), VHDSourceDisk.Direction.ToString(), true));
            AddLinkedOjbect("VHDSourceDisk", VHDSourceDisk_Item.Get(context));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstArguments);
        }
    }
}
