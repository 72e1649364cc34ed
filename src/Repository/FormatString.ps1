# Fills the composite format Text ({0}, {1}) with Input0 and Input1.
try {
    $%id%FormattedString%id% = [string]::Format([System.Globalization.CultureInfo]::InvariantCulture, [string]$%id%Text%id%, [string]$%id%Input0%id%, [string]$%id%Input1%id%)
    $msg = "Formatted the text as " + $%id%FormattedString%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not format the text " + $%id%Text%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
