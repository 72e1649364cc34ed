/*
 * Defines a workflow activity with no inputs of its own: the constructor sets a localized display
 * name, CacheMetadata only defers to the base, and Execute clears m_dicRunParameters and passes
 * ExecuteDebug a list holding just the int Result output.
 */
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity Enables migration to virtual machines on the computer
    /// </summary>
    public sealed class EnableMigration : ScriptActivity
    {
        public EnableMigration()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.EnableMigration_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }
        protected override void Execute(NativeActivityContext context)
        {
            // With no inputs, the list ends up with one entry, Result.
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();


            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
