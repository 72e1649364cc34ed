try {
    Copy-Item -LiteralPath $%id%FileName%id% -Destination $%id%CopyName%id% -ErrorAction Stop
    $msg = "Copied $%id%FileName%id% to $%id%CopyName%id%"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not copy $%id%FileName%id% to " + $%id%CopyName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
