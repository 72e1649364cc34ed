# Whether EmailAddress is a member of the Exchange Online distribution group GroupName
# (Get-DistributionGroupMember of module ExchangeOnlineManagement): Conditional is True or False.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $members = @(Get-DistributionGroupMember -Identity $%id%GroupName%id% -ResultSize Unlimited -ErrorAction Stop |
        Where-Object { $_.PrimarySmtpAddress -eq $%id%EmailAddress%id% })
    $%id%Conditional%id% = [string]($members.Count -gt 0)
    $%id%ResultString%id% = $%id%EmailAddress%id% + " is a member of " + $%id%GroupName%id% + ": " + $%id%Conditional%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not check the members of the distribution group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ Conditional = $%id%Conditional%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
