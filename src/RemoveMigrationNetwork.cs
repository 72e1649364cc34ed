/*
 * Removes a migration network identified by a required Subnet string, which is handed to the
 * ScriptActivity base as one argument together with its linked _Item object and the int Result
 * output.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity removes the specified migration network
    /// </summary>
    public sealed class RemoveMigrationNetwork : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> Subnet { get; set; }
        public string Subnet_DisplayArg { get; set; }
        public InArgument<object> Subnet_Item { get; set; }
        public string Subnet_ItemProp { get; set; }
        public RemoveMigrationNetwork()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RemoveMigrationNetwork_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata is cached first; then Subnet_DisplayArg is checked as required under
            // its localized label.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveMigrationNetwork_IP_Subnet_Label, this.Subnet_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            // m_dicRunParameters is cleared on every Execute before the Subnet link is added, so
            // nothing from an earlier run of this instance stays.
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // The Subnet value is read from this context, and its _Item object is linked under the
            // same key.
            lstArgs.Add(new ScriptArgument("Subnet", this.Subnet_ItemProp, typeof(string), this.Subnet.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Subnet.Direction), true));
            AddLinkedOjbect("Subnet", this.Subnet_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // The list holds two entries, Subnet then Result.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
