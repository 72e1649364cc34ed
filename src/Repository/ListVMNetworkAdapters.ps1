# The network adapters of the virtual machine VMName (Get-VMNetworkAdapter) and their number: only
# the legacy ones when LegacyNIC is True, only the synthetic ones when it is False, else all.
try {
    $name = $%id%VMName%id%
    $legacy = [string]$%id%LegacyNIC%id%
    $nics = @(Get-VMNetworkAdapter -VMName $name -ErrorAction Stop)
    if ($legacy -eq 'True') { $nics = @($nics | Where-Object { $_.IsLegacy }) }
    elseif ($legacy -eq 'False') { $nics = @($nics | Where-Object { -not $_.IsLegacy }) }
    $%id%NICS%id% = $nics
    $%id%NICSCount%id% = $nics.Count
    $msg = "Found " + $nics.Count + " network adapters of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the network adapters of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
