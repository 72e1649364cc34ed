/*
 * Passes only an Int32 Result output to the inherited ExecuteDebug. The activity has no inputs,
 * and CacheMetadata adds nothing beyond the base class.
 */
using System.Activities;
using GVCommon;
using System;
using System.Collections.Generic;

namespace PolicyExecutor
{

    public sealed class ReplicationHostDisableReplication : ScriptActivity
    {

        #region constructor

        public ReplicationHostDisableReplication()
        {
            this.DisplayName = Activity_ResourceText.ReplicationHostDisableReplication_DisplayName;
        }
        #endregion


        #region protected override void CacheMetadata(NativeActivityMetadata metadata)
        
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            
        }
        #endregion


        #region protected override void Execute(NativeActivityContext context)
        
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argumentList = new List<ScriptArgument>();
            
            //Clear out existing parameters
            this.m_dicRunParameters.Clear();
            
            // Result is the sole ScriptArgument, added to a list that starts empty after the
            // inherited run parameters are cleared.
            argumentList.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            this.ExecuteDebug(argumentList);

        }
        #endregion
    }
}
