# Stand-in for the Windows module Hyper-V, which PowerShell 7 on Linux does not have: hosts, their
# virtual machines, snapshots, hardware and settings kept in files under $env:PEE_STANDIN_STATE
# (State.ps1 describes the layout). A VM does not run: its state changes as the cmdlets say.
# The cmdlets sit in one file per topic; a new topic is a new file dot-sourced here whose cmdlets
# are added to FunctionsToExport in Hyper-V.psd1.

. (Join-Path $PSScriptRoot 'State.ps1')
. (Join-Path $PSScriptRoot 'VMs.ps1')
. (Join-Path $PSScriptRoot 'Snapshots.ps1')
. (Join-Path $PSScriptRoot 'Hardware.ps1')
. (Join-Path $PSScriptRoot 'Host.ps1')
. (Join-Path $PSScriptRoot 'StoragePaths.ps1')
. (Join-Path $PSScriptRoot 'Storage.ps1')
. (Join-Path $PSScriptRoot 'HardDiskDrives.ps1')
. (Join-Path $PSScriptRoot 'Switches.ps1')
. (Join-Path $PSScriptRoot 'ResourcePools.ps1')
. (Join-Path $PSScriptRoot 'Replication.ps1')
. (Join-Path $PSScriptRoot 'ReplicationVM.ps1')
. (Join-Path $PSScriptRoot 'Migration.ps1')
