/*
 * Defines a workflow activity that passes one VHD path to the script runner of its ScriptActivity
 * base. CacheMetadata requires the path's display text at design time. Execute clears the shared
 * run parameters, adds the path and its linked designer item, appends Result and calls
 * ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using GVCommon;
using log4net;

namespace PolicyExecutor
{
    public sealed class DismountVHDFromHost : ScriptActivity
    {   	
        public InArgument<string> VHDPath { get; set; }
		///<summary>DisplayArg For provide the Display information for GUI Designer</summary> 
		public string VHDPath_DisplayArg { get; set; }
		///<summary>Item For provide the Display information for GUI Designer</summary> 
		public InArgument<object> VHDPath_Item { get; set; }
		///<summary>ItemProp For provide the Display information for GUI Designer</summary> 
		public string VHDPath_ItemProp { get; set; }

        public DismountVHDFromHost() : base()
        {
            DisplayName = Activity_ResourceText.DismountVHDFromHost_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) { 
            base.CacheMetadata(metadata);
            // This display-text check is the only design-time guard, since VHDPath carries no
            // RequiredArgument attribute.
            ValidateRequiredString(metadata, Activity_ResourceText.DismountVHDFromHost_IP_VHDPath_Label, this.VHDPath_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            // Clearing comes before AddLinkedOjbect so entries from a previous run of this
            // instance are gone.
            m_dicRunParameters.Clear();
            lstArguments.Add(new ScriptArgument("VHDPath", VHDPath_ItemProp, typeof(string), VHDPath.Get(context), VHDPath.Direction.ToString(), true));
            AddLinkedOjbect("VHDPath", VHDPath_Item.Get(context));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstArguments);
        }
    }
}
