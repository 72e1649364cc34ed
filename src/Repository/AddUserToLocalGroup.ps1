# Adds the user UserName (of Domain when one is given, else this computer's account) to the local
# group GroupName on Computer (Add-LocalGroupMember; through Invoke-Command for another computer).
try {
    $member = $%id%UserName%id%
    if (-not [string]::IsNullOrEmpty($%id%Domain%id%)) { $member = $%id%Domain%id% + '\' + $member }
    $group = $%id%GroupName%id%
    $computer = $%id%Computer%id%
    $work = { param($group, $member) Add-LocalGroupMember -Group $group -Member $member -ErrorAction Stop }
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', [Environment]::MachineName) -contains $computer) {
        & $work $group $member
    } else {
        Invoke-Command -ComputerName $computer -ScriptBlock $work -ArgumentList $group, $member -ErrorAction Stop
    }
    $msg = "Added $member to the local group $group on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add " + $%id%UserName%id% + " to the local group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
