# Tests the virtual hard disk VHDPath (Test-VHD): PassedTest is true when the file is a whole disk
# and each parent of its chain is there and is the one it was made from.
try {
    $path = $%id%VHDPath%id%
    $passed = [bool](Test-VHD -Path $path -ErrorAction Stop)
    $%id%PassedTest%id% = $passed
    $msg = "Tested the virtual hard disk $path" + $(if ($passed) { ": no errors" } else { ": it has errors" })
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not test the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
