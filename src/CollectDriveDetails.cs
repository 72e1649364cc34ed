/*
 * Workflow activity that collects per-drive details from a target computer by passing a
 * ScriptArgument list to ExecuteDebug. The computer name goes in as a string, with an optional
 * linked object attached under the same name. The drives come back as a list of objects shaped by
 * the six field names in lOutputElements, together with the inherited Result.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CollectDriveDetails : ScriptActivity
    {
		/// <summary>
		/// Computer_DisplayArg starts as "localhost", and CacheMetadata passes it to the
		/// required-string check for Computer.
		/// </summary>
		public CollectDriveDetails()
			: base()
		{
            DisplayName = Activity_ResourceText.CollectDriveDetails_DisplayName;
			Computer_DisplayArg = "localhost";
        }

		public InArgument<string> Computer { get; set; }
		public string Computer_DisplayArg { get; set; }
		public InArgument<object> Computer_Item { get; set; }
		public string Computer_ItemProp { get; set; }
		public OutArgument<IEnumerable<object>> Drives { get; set; }
		
		protected override void CacheMetadata(NativeActivityMetadata metadata)
		{
			base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, "Computer", Computer_DisplayArg);
		}
		
		/// <summary>
		/// Static, so every instance shares one list of field names, and ResultsFormatterDic
		/// receives this same list on each run.
		/// </summary>
		static List<string> lOutputElements = new List<string> {"Label","VolumeName","Format","LastErrorCode","TotalSpace","FreeSpace"};
		protected override void Execute(NativeActivityContext context)
		{
			List<ScriptArgument> CmdLineSeq = new List<ScriptArgument>();
			m_dicRunParameters.Clear();

			CmdLineSeq.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(System.String), Computer.Get(context), Computer.Direction.ToString(), true));
			// Registers whatever object is bound to Computer_Item under the "Computer" name, next
			// to the string entry added above.
			AddLinkedOjbect("Computer", Computer_Item.Get(context));

			CmdLineSeq.Add(new ScriptArgument("Drives", typeof(IEnumerable<object>), context, Drives, false, new ResultsFormatterDic(lOutputElements,"object")));
			CmdLineSeq.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

			ExecuteDebug(CmdLineSeq);
		}
    }
}
