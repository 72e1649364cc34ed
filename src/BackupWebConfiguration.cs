using System;
using System.Activities;
using System.ComponentModel;
using System.Collections.Generic;
using System.Management.Automation;


namespace PolicyExecutor
{
    /// <summary>
    /// Workflow step that runs the backup script with a backup name. It has separate argument sets
    /// for older systems and for Vista or later.
    /// </summary>
    [Designer(typeof(BackupWebConfiguration_Designer))]
    [ToolboxItem(true)]
    public sealed class BackupWebConfiguration : ScriptActivity
    {
        public BackupWebConfiguration()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.BackupWebConfiguration_DisplayName;
        }

        /********************** properties *************************/
        [RequiredArgument]
        [LocalizedDescription(nameof(GVCommon.Activity_ResourceText.BackupWebConfiguration_IPD_BackupName), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedDisplayName(nameof(GVCommon.Activity_ResourceText.BackupWebConfiguration_IP_BackupName_Label), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Input))]
        public InArgument<String> BackupName { get; set; }

        public String BackupName_DisplayArg { get; set; }
        public InArgument<System.Object> BackupName_Item { get; set; }
        public String BackupName_ItemProp { get; set; }

        [LocalizedDescription(nameof(GVCommon.Activity_ResourceText.BackupWebConfiguration_OP_OutPut_64_Description), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedDisplayName(nameof(GVCommon.Activity_ResourceText.BackupWebConfiguration_OP_OutPut_64_DisplayName), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Output))]
        public OutArgument<String> OutPut_64 { get; set; }

        [LocalizedDescription(nameof(GVCommon.Activity_ResourceText.BackupWebConfiguration_OP_ResultString_Description), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedDisplayName(nameof(GVCommon.Activity_ResourceText.BackupWebConfiguration_OP_ResultString_DisplayName), typeof(GVCommon.Activity_ResourceText))]
        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Output))]
        public OutArgument<String> ResultString { get; set; }

        [LocalizedCategory(nameof(GVCommon.Activity_ResourceText.Output))]
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        public InArgument<bool> IsVistaOrAbove { get; set; }

        /************************** Caching, Validation, and Execution **********/
        // If your activity has InArguments or variables, you must override
        // CacheMetadata to call RuntimeArgument.Bind and AddArgumentsToCollection.
        // If your activity returns errors, throws exceptions, or has sub-activities,
        // you also must override CacheMetadata to call AddValidationError and 
        // SetArgumentsCollection and AddChild.
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata must be registered first. The check runs on the designer display text,
            // not the runtime value.
            base.CacheMetadata(metadata);

            // call validation here
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.BackupWebConfiguration_IP_BackupName_Label, this.BackupName_DisplayArg);
        }

        // Execute() is where the activity's functionality is implemented.
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArgs = new List<ScriptArgument>();
            // clear the dic before we use it, not sure any other impact
            // the dicRunParamete will be assgined to rundspace engine and create global variable with index in the runspace,
            // later we could use SetVariable to assign to specific varable value.
            m_dicRunParameters.Clear();

            // The ItemProp and the linked item let the name come from a loop item instead of a
            // literal.
            scriptArgs.Add(new ScriptArgument("BackupName", this.BackupName_ItemProp, typeof(System.String), this.BackupName.Get(context), this.BackupName.Direction.ToString(), true));
            this.AddLinkedOjbect("BackupName", this.BackupName_Item.Get(context));
            // Older systems get only Result and ResultString and go through ExecuteDebug. Vista or
            // later uses the 64-bit runner with the extra outputs.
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
