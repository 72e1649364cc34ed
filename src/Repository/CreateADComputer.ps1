# Creates the computer account ComputerName in the Computers container of the domain Domain
# (New-ADComputer).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $name = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%ComputerName%id%)
    $computer = New-ADComputer -Name $name -SamAccountName ($name + '$') -Path $domain.ComputersContainer -Server $domain.DNSRoot -PassThru -ErrorAction Stop
    $msg = "Created the computer account " + $computer.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the computer account " + $%id%ComputerName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
