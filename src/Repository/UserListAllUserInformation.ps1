# The users of the domain DomainName (of every domain when it is empty) in the Office 365 tenant's
# online directory (Get-MsolUser of module MSOnline) and their number.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $params = @{ All = $true }
    if (-not [string]::IsNullOrEmpty($%id%DomainName%id%)) { $params.DomainName = $%id%DomainName%id% }
    $%id%UserInformation%id% = @(Get-MsolUser @params -ErrorAction Stop | Select-Object DisplayName, UserPrincipalName, FirstName, LastName, Title,
        Department, Office, City, Country, UsageLocation, IsLicensed, @{ n = 'Licenses'; e = { @($_.Licenses | ForEach-Object { $_.AccountSkuId }) -join ', ' } },
        BlockCredential, @{ n = 'ObjectId'; e = { [string]$_.ObjectId } })
    $%id%UserCount%id% = $%id%UserInformation%id%.Count
    $%id%ResultString%id% = "Found " + $%id%UserCount%id% + " users"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the users of " + $%id%DomainName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ UserInformation = $%id%UserInformation%id%; UserCount = $%id%UserCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
