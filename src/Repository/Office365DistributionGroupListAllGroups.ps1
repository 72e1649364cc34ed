# Every distribution group of Exchange Online (Get-DistributionGroup of module
# ExchangeOnlineManagement) and their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $%id%DistributionGroups%id% = @(Get-DistributionGroup -ResultSize Unlimited -ErrorAction Stop |
        Select-Object Name, DisplayName, Alias, PrimarySmtpAddress, GroupType, @{ n = 'ManagedBy'; e = { @($_.ManagedBy) -join ', ' } })
    $%id%GroupsCount%id% = $%id%DistributionGroups%id%.Count
    $%id%ResultString%id% = "Found " + $%id%GroupsCount%id% + " distribution groups"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the distribution groups: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ DistributionGroups = $%id%DistributionGroups%id%; GroupsCount = $%id%GroupsCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
