# Lists the local user accounts of Computer (Get-LocalUser; through Invoke-Command for another
# computer). Each item: AccountName, FullName, Description, Sid (the results cache keys them by Sid).
class LocalUserItem {
    [string]$AccountName; [string]$FullName; [string]$Description; [string]$Sid
    [string] ToString() { return $this.AccountName }
}
try {
    $computer = $%id%Computer%id%
    $work = { Get-LocalUser -ErrorAction Stop }
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', [Environment]::MachineName) -contains $computer) {
        $found = @(& $work)
    } else {
        $found = @(Invoke-Command -ComputerName $computer -ScriptBlock $work -ErrorAction Stop)
    }
    $%id%Users%id% = @($found | ForEach-Object {
        [LocalUserItem]@{ AccountName = $_.Name; FullName = $_.FullName; Description = $_.Description; Sid = [string]$_.SID }
    })
    $msg = "Found " + $found.Count + " local users on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the local users of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
