# The enclosure (chassis) of this computer: Win32_SystemEnclosure (Get-CimInstance).
try {
    $enclosure = Get-CimInstance -ClassName Win32_SystemEnclosure -ErrorAction Stop | Select-Object -First 1
    if (-not $enclosure) { throw 'No system enclosure was found' }
    $%id%Manufacturer%id% = [string]$enclosure.Manufacturer
    $%id%Model%id% = [string]$enclosure.Model
    $%id%SerialNumber%id% = [string]$enclosure.SerialNumber
    $%id%SMBIOSAssetTag%id% = [string]$enclosure.SMBIOSAssetTag
    $%id%LockPresent%id% = [string]$enclosure.LockPresent
    $%id%HeatGeneration%id% = [string]$enclosure.HeatGeneration
    $%id%PoweredOn%id% = [string]$enclosure.PoweredOn
    $%id%Tag%id% = [string]$enclosure.Tag
    $%id%SecurityStatus%id% = [string]$enclosure.SecurityStatus
    $msg = 'System enclosure: ' + $enclosure.Manufacturer + ' ' + $enclosure.SerialNumber
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the system enclosure: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
