# This computer: Win32_ComputerSystem (Get-CimInstance); TotalPhysicalMemory in bytes.
try {
    $system = Get-CimInstance -ClassName Win32_ComputerSystem -ErrorAction Stop | Select-Object -First 1
    if (-not $system) { throw 'No computer system was found' }
    $%id%Domain%id% = [string]$system.Domain
    $%id%Model%id% = [string]$system.Model
    $%id%Name%id% = [string]$system.Name
    $%id%Manufacturer%id% = [string]$system.Manufacturer
    $%id%PrimaryOwnerName%id% = [string]$system.PrimaryOwnerName
    $%id%TotalPhysicalMemory%id% = [string]$system.TotalPhysicalMemory
    $%id%Description%id% = [string]$system.Description
    $%id%Status%id% = [string]$system.Status
    $%id%NumberOfProcessors%id% = [string]$system.NumberOfProcessors
    $%id%SystemType%id% = [string]$system.SystemType
    $msg = 'Computer system ' + $system.Name + ': ' + $system.SystemType + ', ' + $system.TotalPhysicalMemory + ' bytes of memory'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the computer system: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
