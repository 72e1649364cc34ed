# Stand-in for the Windows module Hyper-V (see Hyper-V.psm1): only the cmdlets the catalogue
# scripts call, over files under $env:PEE_STANDIN_STATE.
@{
    RootModule        = 'Hyper-V.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '8d2c5a41-7e3b-4f09-a6d1-5c9e2b7f4a83'
    Description       = 'Stand-in for the Hyper-V cmdlets, over files.'
    FunctionsToExport = @(
        # VMs.ps1
        'Get-VM', 'New-VM', 'Set-VM', 'Remove-VM', 'Start-VM', 'Stop-VM', 'Save-VM', 'Suspend-VM', 'Resume-VM', 'Restart-VM',
        'Remove-VMSavedState', 'Export-VM', 'Import-VM', 'Move-VM', 'Move-VMStorage', 'Grant-VMConnectAccess', 'Revoke-VMConnectAccess',
        # Snapshots.ps1
        'Checkpoint-VM', 'Get-VMSnapshot', 'Remove-VMSnapshot', 'Rename-VMSnapshot', 'Restore-VMSnapshot', 'Export-VMSnapshot',
        # Hardware.ps1
        'Set-VMProcessor', 'Set-VMMemory', 'Get-VMBios', 'Set-VMBios', 'Get-VMScsiController', 'Add-VMScsiController', 'Remove-VMScsiController',
        'Get-VMDvdDrive', 'Set-VMDvdDrive', 'Get-VMNetworkAdapter', 'Add-VMNetworkAdapter', 'Get-VMIntegrationService',
        'Enable-VMIntegrationService', 'Disable-VMIntegrationService', 'Set-VMComPort',
        # Host.ps1
        'Get-VMHost', 'Set-VMHost',
        # StoragePaths.ps1
        'Get-VMStoragePath', 'Add-VMStoragePath', 'Remove-VMStoragePath',
        # Storage.ps1
        'New-VHD', 'Get-VHD', 'Set-VHD', 'Resize-VHD', 'Optimize-VHD', 'Merge-VHD', 'Convert-VHD', 'Test-VHD', 'Mount-VHD', 'Dismount-VHD',
        # HardDiskDrives.ps1
        'Add-VMHardDiskDrive', 'Get-VMHardDiskDrive', 'Set-VMHardDiskDrive', 'Remove-VMHardDiskDrive',
        # Switches.ps1
        'New-VMSwitch', 'Get-VMSwitch', 'Set-VMSwitch', 'Rename-VMSwitch', 'Get-VMSwitchExtension', 'Add-VMSwitch', 'Remove-VMSwitch',
        # ResourcePools.ps1
        'New-VMResourcePool', 'Get-VMResourcePool', 'Set-VMResourcePool', 'Rename-VMResourcePool', 'Remove-VMResourcePool',
        'Enable-VMResourceMetering', 'Disable-VMResourceMetering', 'Reset-VMResourceMetering', 'Measure-VMResourcePool',
        # Replication.ps1
        'Get-VMReplicationServer', 'Set-VMReplicationServer', 'New-VMReplicationAuthorizationEntry', 'Get-VMReplicationAuthorizationEntry',
        'Set-VMReplicationAuthorizationEntry', 'Remove-VMReplicationAuthorizationEntry',
        # ReplicationVM.ps1
        'Enable-VMReplication', 'Get-VMReplication', 'Remove-VMReplication', 'Start-VMInitialReplication', 'Stop-VMInitialReplication',
        'Suspend-VMReplication', 'Resume-VMReplication', 'Stop-VMReplication', 'Measure-VMReplication', 'Reset-VMReplicationStatistics',
        'Start-VMFailover', 'Stop-VMFailover', 'Complete-VMFailover',
        # Migration.ps1
        'Enable-VMMigration', 'Disable-VMMigration', 'Add-VMMigrationNetwork', 'Get-VMMigrationNetwork', 'Set-VMMigrationNetwork',
        'Remove-VMMigrationNetwork'
    )
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
