# Gives EmailOfUserWhoNeedsAccess the access rights AccessRightsName (a role such as
# AvailabilityOnly or Reviewer) on the calendar folder FolderPath (Calendar, or a calendar below
# it) of the Exchange Online mailbox EmailOfMailbox (Add-MailboxFolderPermission of module
# ExchangeOnlineManagement).
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $folder = $%id%EmailOfMailbox%id% + ':\' + ([string]$%id%FolderPath%id%).Trim('\', '/')
    Add-MailboxFolderPermission -Identity $folder -User $%id%EmailOfUserWhoNeedsAccess%id% -AccessRights $%id%AccessRightsName%id% -ErrorAction Stop | Out-Null
    $%id%ResultString%id% = "Gave " + $%id%EmailOfUserWhoNeedsAccess%id% + " " + $%id%AccessRightsName%id% + " on " + $folder
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not give " + $%id%EmailOfUserWhoNeedsAccess%id% + " " + $%id%AccessRightsName%id% + " on " + $folder + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
