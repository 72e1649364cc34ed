namespace PolicyExecutor
{
    // The activities' designer views (WPF) belong to the policy designer, which is not part of
    // this build; these names let the activities keep their [Designer] attributes.
    public class ActivityDesignerCommon { }

    public class BackupWebConfiguration_Designer { }

    public class RestoreWebConfiguration_Designer { }

    public class RemoveWebConfigurationBackup_Designer { }
}
