namespace ValnoLix
{
    /// <summary>
    /// Texts of the activities' labels, names and messages; constants, since attributes take them.
    /// </summary>
    public static class ResourceText
    {
        public const string Activities_SetVHDProperties_EnterAtLeastOneField = "Enter at least one field.";
        public const string Activities_SetVMMemory_EnterOneOrBothFieldsMaxMin = "Enter one or both fields max min.";
        public const string Activities_VMSetBIOSOption_CompleteAtLeastOneBootDeviceField = "Complete at least one boot device field.";
    }
}
