# Deletes the local user account UserName on Computer (Remove-LocalUser; through Invoke-Command
# for another computer).
try {
    $name = $%id%UserName%id%
    $computer = $%id%Computer%id%
    $work = { param($name) Remove-LocalUser -Name $name -ErrorAction Stop }
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', [Environment]::MachineName) -contains $computer) {
        & $work $name
    } else {
        Invoke-Command -ComputerName $computer -ScriptBlock $work -ArgumentList $name -ErrorAction Stop
    }
    $msg = "Deleted the local user $name on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete the local user " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
