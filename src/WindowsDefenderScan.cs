using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// Used to run a Windows Defender scan
    /// </summary>
    public sealed class WindowsDefenderScan : ScriptActivity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsDefenderScan"/> class.
        /// </summary>
        public WindowsDefenderScan()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.WindowsDefenderScan_DisplayName;
        }

        /// <summary>
        /// Gets or sets the scan type.
        /// </summary>
        /// <value>The scan type.</value>
        [RequiredArgument]
        public InArgument<string> ScanType { get; set; }

        /// <summary>
        /// <see cref="M:System.Activities.CodeActivity.CacheMetadata(CodeActivityMetadata)"/>
        /// </summary>
        /// <param name="metadata"></param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // ScanType is checked only through its RequiredArgument attribute.
            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// <see cref="M:System.Activities.NativeActivity`1.Execute(NativeActivityContext)"/>
        /// </summary>
        /// <param name="context"></param>
        protected override void Execute(NativeActivityContext context)
        {
            // m_dicRunParameters is not cleared here, unlike in the firewall and guest activities.
            List<ScriptArgument> argList = new List<ScriptArgument>();

            // The scan type string is passed to the script unchanged. Any limit on its values lies
            // outside this class.
            argList.Add(new ScriptArgument("ScanType", typeof(string), ScanType.Get(context), ScanType.Direction.ToString(), true));

            argList.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(argList);
        }
    }
}
