# Lists the members of the local group Group on Computer (Get-LocalGroupMember; through
# Invoke-Command for another computer). Each item: Name (as <computer>\<account>), Group, Sid (the
# results cache keys them by Name and Group).
class LocalGroupMemberItem {
    [string]$Name; [string]$Group; [string]$Sid
    [string] ToString() { return $this.Name }
}
try {
    $group = $%id%Group%id%
    $computer = $%id%Computer%id%
    $work = { param($group) Get-LocalGroupMember -Group $group -ErrorAction Stop }
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', [Environment]::MachineName) -contains $computer) {
        $found = @(& $work $group)
    } else {
        $found = @(Invoke-Command -ComputerName $computer -ScriptBlock $work -ArgumentList $group -ErrorAction Stop)
    }
    $%id%Users%id% = @($found | ForEach-Object { [LocalGroupMemberItem]@{ Name = $_.Name; Group = $group; Sid = [string]$_.SID } })
    $msg = "Found " + $found.Count + " members of the local group $group on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the members of the local group " + $%id%Group%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
