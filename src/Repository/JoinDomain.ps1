# Joins this computer to the domain Domain (DNS name or distinguished name) as the domain user
# DomainUser with the password DomPassword, its account placed in the OU OrgUnit (the Computers
# container when empty) (Add-Computer). The computer joins at its next restart.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = $%id%Domain%id%
    if ($domain -match '=') { $domain = (($domain -split ',') | Where-Object { $_ -match '^\s*DC=' } | ForEach-Object { ($_ -split '=')[1].Trim() }) -join '.' }
    $password = ConvertTo-SecureString -String $%id%DomPassword%id% -AsPlainText -Force
    $credential = New-Object System.Management.Automation.PSCredential($%id%DomainUser%id%, $password)
    $join = @{ DomainName = $domain; Credential = $credential; Force = $true; ErrorAction = 'Stop' }
    $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
    if ($ou) {
        if ($ou -notmatch '=') { $ou = "OU=$ou" }
        if ($ou -notmatch 'DC=') { $ou += ',' + (($domain -split '\.' | ForEach-Object { "DC=$_" }) -join ',') }
        $join.OUPath = $ou
    }
    Add-Computer @join -WarningAction SilentlyContinue
    $msg = "Joined " + [Environment]::MachineName + " to the domain $domain; it takes effect at the next restart"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not join the domain " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
