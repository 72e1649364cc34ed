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
    /// Workflow step that converts a virtual disk into a new file, optionally changing format,
    /// type, parent or block size, and optionally deleting the source.
    /// </summary>
    public sealed class ConvertVHDToNewVHDFile : ScriptActivity
    {   	
        public InArgument<string> VHDPath { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VHDPath_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VHDPath_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VHDPath_ItemProp { get; set; }
        public InArgument<string> ParentVHDPath { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string ParentVHDPath_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> ParentVHDPath_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string ParentVHDPath_ItemProp { get; set; }
        public InArgument<string> NewVHDPath { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string NewVHDPath_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> NewVHDPath_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string NewVHDPath_ItemProp { get; set; }
        /// <summary>
        /// ConverttoVHDX and DeleteSource are plain booleans, and the constructor gives both a
        /// default.
        /// </summary>
        public InArgument<bool> ConverttoVHDX { get; set; }
        [RequiredArgument]
        public InArgument<string> VHDType { get; set; }
        public InArgument<bool> DeleteSource { get; set; }
        /// <summary>
        /// Block size is carried as a string, so any numeric check is left to the script.
        /// </summary>
        public InArgument<string> BlockSize { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string BlockSize_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> BlockSize_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string BlockSize_ItemProp { get; set; }

        public ConvertVHDToNewVHDFile() : base()
        {
            DisplayName = Activity_ResourceText.ConvertVHDToNewVHDFile_DisplayName;
            // Deleting the source defaults to off, so a newly placed step keeps the original disk
            // unless DeleteSource is set explicitly.
            DeleteSource = false;
            ConverttoVHDX = false;
        }

        /// <summary>
        /// Only the source and destination paths are required; the parent path is optional and is
        /// not checked here.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata) { 
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.ConvertVHDToNewVHDFile_IP_VHDPath_Label, this.VHDPath_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ConvertVHDToNewVHDFile_IP_NewVHDPath_Label, this.NewVHDPath_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArguments.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(string), VHDPath.Get(context), VHDPath.Direction.ToString(), true));
            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));
            lstArguments.Add(new ScriptArgument("ParentVHDPath", ParentVHDPath_ItemProp, typeof(string), ParentVHDPath.Get(context), ParentVHDPath.Direction.ToString(), true));
            AddLinkedOjbect("ParentVHDPath", ParentVHDPath_Item.Get(context));
            lstArguments.Add(new ScriptArgument("NewVHDPath", NewVHDPath_ItemProp, typeof(string), NewVHDPath.Get(context), NewVHDPath.Direction.ToString(), true));
            AddLinkedOjbect("NewVHDPath", NewVHDPath_Item.Get(context));
            // The parameter name keeps the argument's own spelling, "ConverttoVHDX", so the script
            // must use that name.
            lstArguments.Add(new ScriptArgument("ConverttoVHDX", typeof(bool), ConverttoVHDX.Get(context), ConverttoVHDX.Direction.ToString(), true));
            lstArguments.Add(new ScriptArgument("VHDType", typeof(string), VHDType.Get(context), VHDType.Direction.ToString(), true));
            lstArguments.Add(new ScriptArgument("DeleteSource", typeof(bool), DeleteSource.Get(context), DeleteSource.Direction.ToString(), true));
            lstArguments.Add(new ScriptArgument("BlockSize", BlockSize_ItemProp, typeof(string), BlockSize.Get(context), BlockSize.Direction.ToString(), true));
            AddLinkedOjbect("BlockSize", BlockSize_Item.Get(context));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstArguments);
        }
    }
}
