# Lets EmailOfUserWhoNeedsAccess send as the Exchange Online mailbox EmailOfMailbox
# (Add-RecipientPermission of module ExchangeOnlineManagement).
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    Add-RecipientPermission -Identity $%id%EmailOfMailbox%id% -Trustee $%id%EmailOfUserWhoNeedsAccess%id% -AccessRights SendAs -Confirm:$false -ErrorAction Stop | Out-Null
    $%id%ResultString%id% = $%id%EmailOfUserWhoNeedsAccess%id% + " can send as " + $%id%EmailOfMailbox%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not let " + $%id%EmailOfUserWhoNeedsAccess%id% + " send as " + $%id%EmailOfMailbox%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
