namespace GVCommon
{
    /// <summary>
    /// Texts of the activities' labels, names and messages; constants, since attributes take them.
    /// </summary>
    public static class ResourceText
    {
        public const string Activities_Backup_BackupNameRequired = "Backup name required.";
        public const string Activities_Backup_EndDateInvalid = "End date invalid.";
        public const string Activities_Backup_FileExtensionsNotSpecified = "File extensions not specified.";
        public const string Activities_Backup_MaxFileSizeInvalid = "Max file size invalid.";
        public const string Activities_Backup_MinFileSizeInvalid = "Min file size invalid.";
        public const string Activities_Backup_NoFoldersSelected = "No folders selected.";
        public const string Activities_Backup_OutputDirectoryRequired = "Output directory required.";
        public const string Activities_Backup_RecursionDepthInvalid = "Recursion depth invalid.";
        public const string Activities_Backup_StartDateInvalid = "Start date invalid.";
        public const string Activities_Cache_BackupRegistry = "Backup registry.";
        public const string Activities_Cache_EnableIntegrationServices = "Enable integration services.";
        public const string Activities_Cache_ModifyHostInformation = "Modify host information.";
        public const string Activities_Cache_ModifyResourcePool = "Modify resource pool.";
        public const string Activities_Cache_ModifyVM = "Modify vm.";
        public const string Activities_Cache_MoveVMStorage1 = "Move vm storage1.";
        public const string Activities_Cache_MoveVMStorage2 = "Move vm storage2.";
        public const string Activities_ForEachLoop_MissingCollection = ": a collection is required.";
        public const string Activities_ForEachSequence_MissingObject = "Add at least one activity to ";
        public const string Activities_IfElse_Else = "Else";
        public const string Activities_IfElse_EnterDateValue = "Enter date value.";
        public const string Activities_IfElse_EnterDateVariable = "Enter date variable.";
        public const string Activities_IfElse_EnterNumericValue = "Enter numeric value.";
        public const string Activities_IfElse_EnterNumericVariable = "Enter numeric variable.";
        public const string Activities_IfElse_Then = "If";
        public const string Activities_IfElse_ValueMissing = "Value missing.";
        public const string Activities_IfElse_VariableMissing = "Variable missing.";
        public const string Activities_IfObject_EnterDateValue = "Enter date value.";
        public const string Activities_IfObject_EnterDateVariable = "Enter date variable.";
        public const string Activities_IfObject_EnterNumericValue = "Enter numeric value.";
        public const string Activities_IfObject_EnterNumericVariable = "Enter numeric variable.";
        public const string Activities_IfObject_Then = "If";
        public const string Activities_IfObject_ValueMissing = "Value missing.";
        public const string Activities_IfObject_VariableMissing = "Variable missing.";
        public const string Activities_RestoreComputer_EnterNumericSequence = "Enter numeric sequence.";
        public const string Activities_RunPolicy_ClickDownloadToUpdateLinkedPolicy = "Click download to update linked policy.";
        public const string Activities_RunPolicy_PleaseLinkPasswordParameter = "Please link password parameter.";
        public const string Activities_RunPolicy_PolicyName = "Policy name.";
        public const string Activities_RunPolicy_PolicyNotCompatible = "Policy not compatible.";
        public const string Activities_RunPolicy_PolicyVersionNotSupported = "Policy version not supported.";
        public const string Activities_RunScript_PleaseEnterAScript = "Please enter a script.";
        public const string Activities_UpdateMigrationNetwork_EnterOneOrBothPrioritySubnet = "Enter one or both priority subnet.";
        public const string Activities_Wait_EnterNumber = "Enter number.";
    }
}
