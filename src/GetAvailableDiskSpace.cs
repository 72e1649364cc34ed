/*
 * Reports the free space on a drive through a script call. CacheMetadata requires the Drive
 * display text, and Execute sends Drive with its linked item plus the DiskSpace, FreeDiskSpace and
 * Result outputs to ExecuteDebug.
 */
using GVCommon;
using System;
using System.Activities;
using System.Collections.Generic;
namespace PolicyExecutor
{
    /// <summary>
    /// Get the available disk space of the specified drive.
    /// </summary>
    public sealed class GetAvailableDiskSpace : ScriptActivity
    {
        public InArgument<string> Drive
        {
            get;
            set;
        }

        /// <summary>
        /// Only this string is checked in CacheMetadata; the runtime Drive value is not validated
        /// in this class.
        /// </summary>
        public string Drive_DisplayArg { get; set; }

        public InArgument<object> Drive_Item { get; set; }

        public string Drive_ItemProp { get; set; }

        public OutArgument<double> DiskSpace
        {
            get;
            set;
        }

        /// <summary>
        /// Registered as a String output alongside the double DiskSpace, so the same call yields
        /// two outputs of different types.
        /// </summary>
        public OutArgument<String> FreeDiskSpace
        {
            get;
            set;
        }

        public GetAvailableDiskSpace()
        {
            this.DisplayName = Activity_ResourceText.GetAvailableDiskSpace_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.GetAvailableDiskSpace_IP_Drive_Label, Drive_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();
            arguments.Add(new ScriptArgument("Drive", Drive_ItemProp, typeof(String), Drive.Get(context), Drive.Direction.ToString(), true));
            AddLinkedOjbect("Drive", Drive_Item.Get(context));
            // Outputs receive the context and the OutArgument instead of a value.
            arguments.Add(new ScriptArgument("DiskSpace", typeof(double), context, DiskSpace));
            arguments.Add(new ScriptArgument("FreeDiskSpace", typeof(String), context, FreeDiskSpace));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));
            ExecuteDebug(arguments);
        }
    }
}
