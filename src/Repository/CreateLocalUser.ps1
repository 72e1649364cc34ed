# Creates the local user account UserName with Password and Description on Computer
# (New-LocalUser; through Invoke-Command for another computer).
try {
    $name = $%id%UserName%id%
    $password = ConvertTo-SecureString -String $%id%Password%id% -AsPlainText -Force
    $computer = $%id%Computer%id%
    $work = { param($name, $password, $description) New-LocalUser -Name $name -Password $password -Description $description -ErrorAction Stop | Out-Null }
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', [Environment]::MachineName) -contains $computer) {
        & $work $name $password $%id%Description%id%
    } else {
        Invoke-Command -ComputerName $computer -ScriptBlock $work -ArgumentList $name, $password, $%id%Description%id% -ErrorAction Stop
    }
    $msg = "Created the local user $name on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the local user " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
