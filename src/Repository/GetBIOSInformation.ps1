# The BIOS of this computer: Win32_BIOS (Get-CimInstance); ReleaseDate as yyyy-MM-dd.
try {
    $bios = Get-CimInstance -ClassName Win32_BIOS -ErrorAction Stop | Select-Object -First 1
    if (-not $bios) { throw 'No BIOS was found' }
    $%id%SMBIOSBIOSVersion%id% = [string]$bios.SMBIOSBIOSVersion
    $%id%SMBIOSMajorVersion%id% = [string]$bios.SMBIOSMajorVersion
    $%id%SMBIOSMinorVersion%id% = [string]$bios.SMBIOSMinorVersion
    $%id%Name%id% = [string]$bios.Name
    $%id%Manufacturer%id% = [string]$bios.Manufacturer
    $%id%SerialNumber%id% = [string]$bios.SerialNumber
    $%id%Version%id% = [string]$bios.Version
    $%id%Description%id% = [string]$bios.Description
    $%id%Status%id% = [string]$bios.Status
    $%id%BuildNumber%id% = [string]$bios.BuildNumber
    $%id%ReleaseDate%id% = $(if ($bios.ReleaseDate -is [datetime]) { $bios.ReleaseDate.ToString('yyyy-MM-dd') } else { [string]$bios.ReleaseDate })
    $%id%CurrentLanguage%id% = [string]$bios.CurrentLanguage
    $msg = 'BIOS: ' + $bios.Manufacturer + ' ' + $bios.SMBIOSBIOSVersion
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the BIOS: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
