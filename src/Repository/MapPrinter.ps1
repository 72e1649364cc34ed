# Connects this computer to the shared printer Printer of a print server, given as
# \\server\printer (Add-Printer -ConnectionName).
try {
    Add-Printer -ConnectionName $%id%Printer%id% -ErrorAction Stop
    $msg = "Connected to the printer " + $%id%Printer%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not connect to the printer " + $%id%Printer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
