# Takes the right PermissionType (FullAccess, ReadPermission, ...) on the Exchange Online mailbox
# EmailOfMailbox away from EmailOfUserWhoNeedsAccess (Remove-MailboxPermission of module
# ExchangeOnlineManagement).
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    Remove-MailboxPermission -Identity $%id%EmailOfMailbox%id% -User $%id%EmailOfUserWhoNeedsAccess%id% -AccessRights $%id%PermissionType%id% -InheritanceType All -Confirm:$false -ErrorAction Stop
    $%id%ResultString%id% = "Removed " + $%id%PermissionType%id% + " of " + $%id%EmailOfUserWhoNeedsAccess%id% + " on the mailbox " + $%id%EmailOfMailbox%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not remove " + $%id%PermissionType%id% + " of " + $%id%EmailOfUserWhoNeedsAccess%id% + " on the mailbox " + $%id%EmailOfMailbox%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
