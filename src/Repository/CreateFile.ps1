try {
    $path = $%id%FileName%id%
    if ((Test-Path -LiteralPath $path) -and $%id%Overwrite%id% -ne 'True') {
        throw "The file $path already exists."
    }
    New-Item -ItemType File -Path $path -Force -ErrorAction Stop | Out-Null
    $msg = "Created file $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create file " + $%id%FileName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
