using System;
using System.Activities;
using System.ComponentModel;
using System.Collections.Generic;
using System.Management.Automation;


namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that runs the removal script for a named web configuration backup. The
    /// argument handling mirrors BackupWebConfiguration.
    /// </summary>
    [Designer(typeof(RemoveWebConfigurationBackup_Designer))]
    [ToolboxItem(true)]
    public sealed class RemoveWebConfigurationBackup : ScriptActivity
    {
        public RemoveWebConfigurationBackup()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.RemoveWebConfigurationBackup_DisplayName;
        }

        /********************** properties *************************/
        [RequiredArgument]
        [LocalizedDescription(nameof(GVCommon.Activity_ResourceText.RemoveWebConfigurationBackup_IPD_BackupName), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedDisplayName(nameof(GVCommon.Activity_ResourceText.RemoveWebConfigurationBackup_IP_BackupName_Label), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Input))]
        public InArgument<String> BackupName { get; set; }

        public String BackupName_DisplayArg { get; set; }
        public InArgument<System.Object> BackupName_Item { get; set; }
        public String BackupName_ItemProp { get; set; }

        [LocalizedDescription(nameof(GVCommon.Activity_ResourceText.RemoveWebConfigurationBackup_OP_OutPut_64_Description), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedDisplayName(nameof(GVCommon.Activity_ResourceText.RemoveWebConfigurationBackup_OP_OutPut_64_DisplayName), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Output))]
        public OutArgument<String> OutPut_64 { get; set; }

        [LocalizedDescription(nameof(GVCommon.Activity_ResourceText.RemoveWebConfigurationBackup_OP_ResultString_Description), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedDisplayName(nameof(GVCommon.Activity_ResourceText.RemoveWebConfigurationBackup_OP_ResultString_DisplayName), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Output))]
        public OutArgument<String> ResultString { get; set; }

        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Output))]
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Input))]
        public InArgument<bool> IsVistaOrAbove { get; set; }

        /************************** Caching, Validation, and Execution **********/
        // If your activity has InArguments or variables, you must override
        // CacheMetadata to call RuntimeArgument.Bind and AddArgumentsToCollection.
        // If your activity returns errors, throws exceptions, or has sub-activities,
        // you also must override CacheMetadata to call AddValidationError and 
        // SetArgumentsCollection and AddChild.
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata is registered first, then the display-time backup name is checked as
            // required.
            base.CacheMetadata(metadata);

            // call validation here
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.RemoveWebConfigurationBackup_IP_BackupName_Label, this.BackupName_DisplayArg);
        }

        // Execute() is where the activity's functionality is implemented.
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArgs = new List<ScriptArgument>();
            // clear the dic before we use it, not sure any other impact
            // the dicRunParamete will be assgined to rundspace engine and create global variable with index in the runspace,
            // later we could use SetVariable to assign to specific varable value.
            m_dicRunParameters.Clear();

            // BackupName can be bound to a loop item through the ItemProp and Item properties, and
            // the item is registered as a linked object.
            scriptArgs.Add(new ScriptArgument("BackupName", this.BackupName_ItemProp, typeof(System.String), this.BackupName.Get(context), this.BackupName.Direction.ToString(), true));
            this.AddLinkedOjbect("BackupName", this.BackupName_Item.Get(context));
            // On systems before Vista only Result and ResultString are bound. Later systems also
            // return OutPut_64 and Results_x64 as XML output.
            if (!this.IsVistaOrAbove.Get(context))
            {
                scriptArgs.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
                scriptArgs.Add(new ScriptArgument("ResultString", typeof(String), context, this.ResultString, false));
                this.ExecuteDebug(scriptArgs);
            }
            else
            {
                scriptArgs.Add(new ScriptArgument("OutPut_64", typeof(String), context, this.OutPut_64, false));
                scriptArgs.Add(new ScriptArgument("ResultString", typeof(String), context, this.ResultString, false));
                scriptArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));
                scriptArgs.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
                base.Execute64bit(scriptArgs, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);

            }
        }
    } //end of class
}
