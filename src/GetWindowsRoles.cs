/*
 * Workflow activity that lists Windows roles into AvailableRoles, each as an object with ID, Name,
 * IsRole and Parent fields, by passing a ScriptArgument list to ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using GVCommon;


namespace PolicyExecutor
{
    public sealed class GetWindowsRoles : ScriptActivity
	{

		public GetWindowsRoles() 
			: base()
		{
			DisplayName = Activity_ResourceText.GetWindowsRoles_DisplayName;
        }


		
        public OutArgument<IEnumerable<object>> AvailableRoles { get; set; }
		
        protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
        }	

        protected override void Execute(NativeActivityContext context)
		{
			List<ScriptArgument> CmdLineSeq = new List<ScriptArgument>();
			// A local list, so it is rebuilt on every run instead of being shared across instances
			// as in CollectDriveDetails.
			List<string> lOutputElements = new List<string> { "ID", "Name", "IsRole", "Parent" };
			m_dicRunParameters.Clear();

			// AssemblyName is not declared in this class, so it comes from the base; its entry
			// carries an extra trailing false that the other input entries in these activities do
			// not.
			CmdLineSeq.Add(new ScriptArgument("AssemblyName", typeof(String), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
			CmdLineSeq.Add(new ScriptArgument("AvailableRoles", typeof(IEnumerable<object>), context, AvailableRoles, false, new ResultsFormatterDic(lOutputElements, "object")));
			// Result gets a string formatter labelled "Results" of Object type, which the other
			// activities here leave off.
			CmdLineSeq.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false, new ResultFormatterString("Results", ResultFormatterString.StringResultType.Object)));
            ExecuteDebug(CmdLineSeq);
		}

	
	}
}
