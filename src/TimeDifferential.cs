/*
 * Runs a command that takes no inputs and reports time differences between servers. Execute builds
 * a two-entry argument list, the TimeDifferences output and the inherited Result, and passes it to
 * the inherited ExecuteDebug.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using log4net;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Shows time differential of the servers
    /// </summary>
    public sealed class TimeDifferential : ScriptActivity
    {
        /// <summary>
        /// TimeDifferences
        /// </summary>
        public OutArgument<IEnumerable<Object>> TimeDifferences { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        public TimeDifferential()
        {
            DisplayName = Activity_ResourceText.TimeDifferential_DisplayName;
        }


        ///// <summary>
        ///// Cahce metadata
        ///// </summary>
        ///// <param name="metadata">NativeActivityMetadata</param>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }


        /// <summary>
        /// Execute method  
        /// </summary>
        /// <param name="context">NativeActivityContext</param>
        protected override void Execute(NativeActivityContext context)
        {
            var oRunParm = new List<ScriptArgument>();
            // Emptied at the start of each run, before any argument is added, so each run begins
            // with an empty parameter dictionary.
            m_dicRunParameters.Clear();
            // There are no inputs, so only output bindings go into the list.
            oRunParm.Add(new ScriptArgument("TimeDifferences", typeof(IEnumerable<Object>), context, TimeDifferences));
            oRunParm.Add(new ScriptArgument("Result", typeof(int), context, Result));
            
            // Called only after both outputs are in the list.
            ExecuteDebug(oRunParm);
        }
    }
}
