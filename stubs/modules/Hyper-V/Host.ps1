# Stand-in for the Hyper-V host cmdlets Get-VMHost and Set-VMHost, over hosts/<Host>/host.json
# (State.ps1). The local host's processors, memory and domain name are read off this machine.

function ConvertTo-HVHostObject($HostRecord) {
    $switches = @(Get-HVRecords 'switches' $HostRecord.Name)
    $properties = [ordered]@{ ComputerName = $HostRecord.Name }
    foreach ($p in $HostRecord.PSObject.Properties) { if ($p.Name -ne 'StateFile') { $properties[$p.Name] = $p.Value } }
    $properties.ResourceMeteringSaveInterval = [timespan]$HostRecord.ResourceMeteringSaveInterval
    $properties.InternalNetworkAdapters = @($switches | Where-Object { $_.SwitchType -eq 'Internal' -or $_.AllowManagementOS } |
        ForEach-Object { 'vEthernet (' + $_.Name + ')' })
    $properties.ExternalNetworkAdapters = @($switches | Where-Object { $_.SwitchType -eq 'External' } | ForEach-Object { $_.NetAdapterInterfaceDescription })
    New-HVObject 'VMHost' $properties 'ComputerName'
}

function Get-VMHost {
    [CmdletBinding()]
    param([string]$ComputerName)
    ConvertTo-HVHostObject (Get-HVHost $ComputerName)
}

function Set-VMHost {
    [CmdletBinding()]
    param(
        [string]$ComputerName,
        [ValidatePattern('^[0-9A-Fa-f]{16}$')][string]$FibreChannelWwnn,
        [ValidatePattern('^[0-9A-Fa-f]{16}$')][string]$FibreChannelWwpnMaximum,
        [ValidatePattern('^[0-9A-Fa-f]{16}$')][string]$FibreChannelWwpnMinimum,
        [ValidatePattern('^[0-9A-Fa-f]{12}$')][string]$MacAddressMaximum,
        [ValidatePattern('^[0-9A-Fa-f]{12}$')][string]$MacAddressMinimum,
        [ValidateRange(1, 1000)][uint32]$MaximumStorageMigrations,
        [ValidateRange(1, 1000)][uint32]$MaximumVirtualMachineMigrations,
        [bool]$NumaSpanningEnabled,
        [timespan]$ResourceMeteringSaveInterval,
        [bool]$UseAnyNetworkForMigration,
        [string]$VirtualHardDiskPath,
        [ValidateSet('CredSSP', 'Kerberos')][string]$VirtualMachineMigrationAuthenticationType,
        [string]$VirtualMachinePath
    )
    $record = Get-HVHost $ComputerName
    foreach ($key in @($PSBoundParameters.Keys)) {
        if ($key -eq 'ComputerName' -or [System.Management.Automation.Cmdlet]::CommonParameters -contains $key) { continue }
        $value = $PSBoundParameters[$key]
        if ($key -like '*Path' -and -not (Test-Path -LiteralPath $value -PathType Container)) { throw "The system cannot find the path specified: '$value'." }
        if ($key -like 'FibreChannel*' -or $key -like 'MacAddress*') { $value = $value.ToUpperInvariant() }
        if ($value -is [timespan]) { $value = $value.ToString() }
        $record | Add-Member -NotePropertyName $key -NotePropertyValue $value -Force
    }
    Save-HVHost $record
}
