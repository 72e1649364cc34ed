# Stand-in for the domain membership cmdlets Add-Computer and Remove-Computer. This computer's
# membership is kept in <state>/computer/membership.json: { "Domain": "contoso.com" } or
# { "Workgroup": "WORKGROUP" } (no file: the workgroup WORKGROUP). The domain is the one of the
# ActiveDirectory stand-in: joining checks the credential there and creates (or enables) this
# computer's account, in OUPath or the Computers container; leaving disables the account.

function Get-Membership {
    $path = Join-Path (Get-StandInFolder 'computer') 'membership.json'
    if (Test-Path -LiteralPath $path) { return Get-Content -LiteralPath $path -Raw | ConvertFrom-Json }
    [PSCustomObject]@{ Workgroup = 'WORKGROUP' }
}

function Save-Membership($Membership) {
    $Membership | ConvertTo-Json | Set-Content -LiteralPath (Join-Path (Get-StandInFolder 'computer') 'membership.json')
}

function Add-Computer {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)][Alias('DN', 'Domain')][string]$DomainName, [pscredential]$Credential, [string]$OUPath,
        [switch]$Force, [switch]$PassThru)
    $name = [Environment]::MachineName
    $membership = Get-Membership
    if ($membership.Domain -and $membership.Domain -eq $DomainName) { throw "Cannot add computer '$name' to domain '$DomainName' because it is already in that domain." }
    $from = if ($membership.Domain) { "domain '" + $membership.Domain + "'" } else { "workgroup '" + $membership.Workgroup + "'" }
    try {
        $ad = @{ Server = $DomainName }
        if ($Credential) { $ad.Credential = $Credential }
        $domain = Get-ADDomain @ad
        $account = Get-ADComputer -Filter "Name -eq '$name'" @ad
        if ($account) {
            Enable-ADAccount -Identity $account @ad
        } else {
            $path = if ($OUPath) { $OUPath } else { $domain.ComputersContainer }
            New-ADComputer -Name $name -Path $path -DNSHostName ("$name." + $domain.DNSRoot).ToLowerInvariant() `
                -OperatingSystem ([System.Runtime.InteropServices.RuntimeInformation]::OSDescription) @ad
        }
    } catch {
        throw "Computer '$name' failed to join domain '$DomainName' from its current $from with following error message: " + $_.Exception.Message
    }
    Save-Membership ([PSCustomObject]@{ Domain = $domain.DNSRoot })
    Write-Warning "The changes will take effect after you restart the computer $name."
    if ($PassThru) { [PSCustomObject]@{ ComputerName = $name; HasSucceeded = $true } }
}

function Remove-Computer {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$ComputerName = '.', [pscredential]$UnjoinDomainCredential, [string]$WorkgroupName = 'WORKGROUP',
        [switch]$Force, [switch]$PassThru)
    foreach ($computer in $ComputerName) {
        if (-not (Test-LocalComputer $computer)) { throw "Cannot establish the WMI connection to the computer '$computer'." }
        $name = [Environment]::MachineName
        $membership = Get-Membership
        if (-not $membership.Domain) { throw "Failed to unjoin computer '$name' because it is not in a domain." }
        try {
            $ad = @{ Server = $membership.Domain }
            if ($UnjoinDomainCredential) { $ad.Credential = $UnjoinDomainCredential }
            Disable-ADAccount -Identity (Get-ADComputer -Identity $name @ad) @ad
        } catch {
            throw "Failed to unjoin computer '$name' from domain '" + $membership.Domain + "' with the following error message: " + $_.Exception.Message
        }
        Save-Membership ([PSCustomObject]@{ Workgroup = $WorkgroupName })
        Write-Warning "The changes will take effect after you restart the computer $name."
        if ($PassThru) { [PSCustomObject]@{ ComputerName = $name; HasSucceeded = $true } }
    }
}
