# Who may send as the Exchange Online mailbox Mailboxtocheck (Get-RecipientPermission of module
# ExchangeOnlineManagement), and the number of entries.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $%id%Permissions%id% = @(Get-RecipientPermission -Identity $%id%Mailboxtocheck%id% -ErrorAction Stop | Select-Object Identity, Trustee, AccessControlType,
        @{ n = 'AccessRights'; e = { @($_.AccessRights) -join ', ' } }, IsInherited)
    $%id%PermissionsEntryCount%id% = $%id%Permissions%id%.Count
    $%id%ResultString%id% = "The mailbox " + $%id%Mailboxtocheck%id% + " has " + $%id%PermissionsEntryCount%id% + " recipient permissions"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the recipient permissions of " + $%id%Mailboxtocheck%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ Permissions = $%id%Permissions%id%; PermissionsEntryCount = $%id%PermissionsEntryCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
