/*
 * Workflow activity that takes one SharedFile string and reports only a Result code. SharedFile is
 * guarded twice: [RequiredArgument] makes the workflow runtime demand a binding, and CacheMetadata
 * also rejects an empty display string. Execute clears m_dicRunParameters and passes the value
 * with its _ItemProp and linked _Item object. It then adds Result and calls ExecuteDebug.
 */
using GVCommon;
using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class RemoveNetworkShare : ScriptActivity
    {

        public RemoveNetworkShare()
        {
            this.DisplayName = Activity_ResourceText.RemoveNetworkShare_DisplayName;
        }

        // Define an activity input argument of type string
        [RequiredArgument]
        public InArgument<string> SharedFile { get; set; }
        public string SharedFile_DisplayArg { get; set; }
        public InArgument<Object> SharedFile_Item { get; set; }
        /// <summary>
        /// Property name passed next to the runtime value in the ScriptArgument.
        /// </summary>
        public string SharedFile_ItemProp { get; set; }

        #region Metadata

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Validate that our required string is neither null nor empty.
            ValidateRequiredString(
            metadata,
            Activity_ResourceText.RemoveNetworkShare_IP_SharedFile_Label,
            this.SharedFile_DisplayArg);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Make sure all our run time parameters are clear.
            this.m_dicRunParameters.Clear();

            // Run-time Input Parameters.

            lstScriptArgs.Add(new ScriptArgument("SharedFile", this.SharedFile_ItemProp, typeof(String), this.SharedFile.Get(context), this.SharedFile.Direction.ToString(), true));
            // Keyed by the same literal as the ScriptArgument above.
            this.AddLinkedOjbect("SharedFile", this.SharedFile_Item.Get(context));


            // Run-time Output Parameters.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));

            // Unlike the Office 365 activities this uses ExecuteDebug, with no runspace or
            // output-type choice.
            this.ExecuteDebug(
            lstScriptArgs);
        }
        #endregion
    }
}
