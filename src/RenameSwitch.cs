/*
 * Renames a virtual switch from Name to NewName through the ScriptActivity base. Both strings are
 * required at metadata time. Execute turns each into a ScriptArgument with a linked _Item object,
 * then adds Result and calls ExecuteDebug.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Windows;
namespace PolicyExecutor
{
    #region
    /// <summary>
    /// This activity renames the specified switch
    /// </summary>
    public sealed class RenameSwitch : ScriptActivity
    {
        // Define an activity input arguments of type string
        public InArgument<string> Name { get; set; }
        public string Name_DisplayArg { get; set; }
        public InArgument<object> Name_Item { get; set; }
        public string Name_ItemProp { get; set; }
        // Define an activity input arguments of type string
        public InArgument<string> NewName { get; set; }
        public string NewName_DisplayArg { get; set; }
        public InArgument<object> NewName_Item { get; set; }
        public string NewName_ItemProp { get; set; }
        public RenameSwitch()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RenameSwitch_DisplayName;
        }
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Both _DisplayArg checks run after base caching, Name first and then NewName, each
            // under its own label.
            base.CacheMetadata(metadata);
            // Validate required arguments
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RenameSwitch_IP_Name_Label, this.Name_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RenameSwitch_IP_NewName_Label, this.NewName_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            // m_dicRunParameters is cleared on every Execute before the two links are added, so
            // none from an earlier run of this instance remain.
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            // Prepare input arguments
            this.m_dicRunParameters.Clear();
            // Each value is read from this context and linked under the same key it is listed
            // under; Name goes in before NewName.
            lstArgs.Add(new ScriptArgument("Name", this.Name_ItemProp, typeof(string), this.Name.Get(context), Enum.GetName(typeof(ArgumentDirection), this.Name.Direction), true));
            AddLinkedOjbect("Name", this.Name_Item.Get(context));
            lstArgs.Add(new ScriptArgument("NewName", this.NewName_ItemProp, typeof(string), this.NewName.Get(context), Enum.GetName(typeof(ArgumentDirection), this.NewName.Direction), true));
            AddLinkedOjbect("NewName", this.NewName_Item.Get(context));

            // Prepare output arguments
            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            // ExecuteDebug receives three entries: Name, NewName and Result.
            ExecuteDebug(lstArgs);
        }
    }
    #endregion
}
