try {
    $folder = New-Item -ItemType Directory -Path $%id%Folder%id% -Force -ErrorAction Stop
    $%id%FolderInfo%id% = $folder.FullName
    $msg = "Created folder " + $folder.FullName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create folder " + $%id%Folder%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
