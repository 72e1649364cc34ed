# The base board (motherboard) of this computer: Win32_BaseBoard (Get-CimInstance).
try {
    $board = Get-CimInstance -ClassName Win32_BaseBoard -ErrorAction Stop | Select-Object -First 1
    if (-not $board) { throw 'No base board was found' }
    $%id%Name%id% = [string]$board.Name
    $%id%Manufacturer%id% = [string]$board.Manufacturer
    $%id%Product%id% = [string]$board.Product
    $%id%SerialNumber%id% = [string]$board.SerialNumber
    $%id%Status%id% = [string]$board.Status
    $%id%Version%id% = [string]$board.Version
    $msg = 'Base board: ' + $board.Manufacturer + ' ' + $board.Product
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the base board: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
