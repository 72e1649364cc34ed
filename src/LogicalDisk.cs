/*
 * Defines an activity with a single output, LogicalDiskInfo, which it passes to ExecuteDebug
 * together with the inherited Result.
 */
namespace PolicyExecutor
{
    using GVCommon;
    using System.Activities;
    using System.Collections.Generic;

    public sealed class LogicalDisk : ScriptActivity
    {
        public LogicalDisk()
        {
            DisplayName = Activity_ResourceText.LogicalDisk_DisplayName;
        }

        [LocalizedDisplayName(typeof(Activity_ResourceText), "LogicalDisk_OP_LogicalDiskInfo_DisplayName")]
        [LocalizedDescription(typeof(Activity_ResourceText), "LogicalDisk_OP_LogicalDiskInfo_Description")]
        [LocalizedCategory(typeof(Activity_ResourceText), "Category_Output")]
        public OutArgument<IEnumerable<object>> LogicalDiskInfo { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> args = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            // The nine property names and the name "LogicalDiskInfo" go to a ResultsFormatterDic
            // attached to this output; it is the only argument here built with a formatter.
            args.Add(new ScriptArgument(
                "LogicalDiskInfo",
                typeof(IEnumerable<object>),
                context,
                LogicalDiskInfo,
                false,
                new ResultsFormatterDic(new string[] { "DeviceID", "DriveType", "ProviderName", "FreeSpace", "Size", "VolumeName", "Description", "Status", "FileSystem" }, "LogicalDiskInfo")));

            // Result follows LogicalDiskInfo in the list.
            args.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(args);
        }
    }
}
