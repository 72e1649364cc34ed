# Creates the Exchange Online distribution group Name with the address PrimarySMTPAddress and the
# alias Alias, managed by ManagedByEmailAddress (New-DistributionGroup of module
# ExchangeOnlineManagement); ModerationEnabled and IgnoreNamingPolicy arrive as True or False, and
# Moderator, when given, moderates the group.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $params = @{ Name = $%id%Name%id%; PrimarySmtpAddress = $%id%PrimarySMTPAddress%id%; Alias = $%id%Alias%id%; ManagedBy = $%id%ManagedByEmailAddress%id%
        ModerationEnabled = ($%id%ModerationEnabled%id% -eq 'True'); IgnoreNamingPolicy = ($%id%IgnoreNamingPolicy%id% -eq 'True') }
    if (-not [string]::IsNullOrEmpty($%id%Moderator%id%)) { $params.ModeratedBy = $%id%Moderator%id% }
    New-DistributionGroup @params -ErrorAction Stop | Out-Null
    $%id%ResultString%id% = "Created the distribution group " + $%id%Name%id% + " (" + $%id%PrimarySMTPAddress%id% + ")"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not create the distribution group " + $%id%Name%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
