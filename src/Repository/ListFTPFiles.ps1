# Lists RemoteDirectory on the FTP server Host through the engine's FTPHelper and returns one
# object per entry (Name, Type, Size, Modified) parsed from the Unix or DOS style listing.
class FtpEntry {
    [string]$Name; [string]$Type; [long]$Size; [string]$Modified
    [string] ToString() { return $this.Name + ' (' + $this.Type + ', ' + $this.Size + ' bytes, ' + $this.Modified + ')' }
}
try {
    $dir = $%id%RemoteDirectory%id%.Trim('/') + '/'
    $lines = @([PolicyExecutor.FTPHelper]::DirectoryResults($%id%Host%id%, $dir, $%id%User%id%, $%id%Password%id%))
    $entries = foreach ($line in $lines) {
        if ($line -match '^([\-dl])\S{9}\S?\s+\d+\s+\S+\s+\S+\s+(\d+)\s+(\w{3}\s+\d{1,2}\s+[\d:]{4,5})\s+(.+)$') {
            $type = @{ '-' = 'File'; 'd' = 'Directory'; 'l' = 'Link' }[$Matches[1]]
            [FtpEntry]@{ Name = ($Matches[4] -replace ' -> .*$', ''); Type = $type; Size = [long]$Matches[2]; Modified = $Matches[3] }
        } elseif ($line -match '^(\d{2}-\d{2}-\d{2,4}\s+\d{1,2}:\d{2}[AP]M)\s+(<DIR>|\d+)\s+(.+)$') {
            $isDir = $Matches[2] -eq '<DIR>'
            [FtpEntry]@{ Name = $Matches[3]; Type = $(if ($isDir) { 'Directory' } else { 'File' }); Size = $(if ($isDir) { 0 } else { [long]$Matches[2] }); Modified = $Matches[1] }
        }
    }
    $entries = @($entries | Where-Object { $_.Name -ne '.' -and $_.Name -ne '..' })
    # The helper returns a failure as its only line, the error message.
    if ($lines.Count -eq 1 -and $entries.Count -eq 0 -and $lines[0] -notmatch '^total \d+$') { throw $lines[0] }
    $%id%RemoteObjects%id% = $entries
    $msg = [string]$entries.Count + ' entries in ' + $%id%RemoteDirectory%id% + ' on ' + $%id%Host%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not list ' + $%id%RemoteDirectory%id% + ' on ' + $%id%Host%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
