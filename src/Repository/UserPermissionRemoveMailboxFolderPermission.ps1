# Removes the permission entry of EmailOfUserWhoNeedsAccess from the folder FolderPath of the
# Exchange Online mailbox EmailOfMailbox (Remove-MailboxFolderPermission of module
# ExchangeOnlineManagement).
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $folder = $%id%EmailOfMailbox%id% + ':\' + ([string]$%id%FolderPath%id%).Trim('\', '/')
    Remove-MailboxFolderPermission -Identity $folder -User $%id%EmailOfUserWhoNeedsAccess%id% -Confirm:$false -ErrorAction Stop
    $%id%ResultString%id% = "Removed the permissions of " + $%id%EmailOfUserWhoNeedsAccess%id% + " on " + $folder
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not remove the permissions of " + $%id%EmailOfUserWhoNeedsAccess%id% + " on " + $folder + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
