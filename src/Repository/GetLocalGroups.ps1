# Lists the local groups of this computer (Get-LocalGroup). Each item: Name, Description, Sid (the
# results cache keys them by Sid).
class LocalGroupItem {
    [string]$Name; [string]$Description; [string]$Sid
    [string] ToString() { return $this.Name }
}
try {
    $found = @(Get-LocalGroup -ErrorAction Stop)
    $%id%LocalGroups%id% = @($found | ForEach-Object {
        [LocalGroupItem]@{ Name = $_.Name; Description = $_.Description; Sid = [string]$_.SID }
    })
    $msg = "Found " + $found.Count + " local groups"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the local groups: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
