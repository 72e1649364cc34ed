# The members of the Exchange Online distribution group GroupName (Get-DistributionGroupMember of
# module ExchangeOnlineManagement) and their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $%id%GrpMembers%id% = @(Get-DistributionGroupMember -Identity $%id%GroupName%id% -ResultSize Unlimited -ErrorAction Stop |
        Select-Object Name, DisplayName, PrimarySmtpAddress, RecipientType)
    $%id%GrpMembersRowCount%id% = $%id%GrpMembers%id%.Count
    $%id%ResultString%id% = "The distribution group " + $%id%GroupName%id% + " has " + $%id%GrpMembersRowCount%id% + " members"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the members of the distribution group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ GrpMembers = $%id%GrpMembers%id%; GrpMembersRowCount = $%id%GrpMembersRowCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
