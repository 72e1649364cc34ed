# Sets the password of the local user account UserName on Computer to Password (Set-LocalUser;
# through Invoke-Command for another computer).
try {
    $name = $%id%UserName%id%
    $password = ConvertTo-SecureString -String $%id%Password%id% -AsPlainText -Force
    $computer = $%id%Computer%id%
    $work = { param($name, $password) Set-LocalUser -Name $name -Password $password -ErrorAction Stop }
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', [Environment]::MachineName) -contains $computer) {
        & $work $name $password
    } else {
        Invoke-Command -ComputerName $computer -ScriptBlock $work -ArgumentList $name, $password -ErrorAction Stop
    }
    $msg = "Set the password of the local user $name on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the password of the local user " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
