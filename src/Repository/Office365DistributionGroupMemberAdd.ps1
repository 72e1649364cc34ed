# Adds EmailAddress to the Exchange Online distribution group GroupName
# (Add-DistributionGroupMember of module ExchangeOnlineManagement).
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    Add-DistributionGroupMember -Identity $%id%GroupName%id% -Member $%id%EmailAddress%id% -ErrorAction Stop
    $%id%ResultString%id% = "Added " + $%id%EmailAddress%id% + " to the distribution group " + $%id%GroupName%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not add " + $%id%EmailAddress%id% + " to the distribution group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
