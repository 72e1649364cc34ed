# Who may send as the Exchange Online mailbox EmailOfMailbox (Get-RecipientPermission of module
# ExchangeOnlineManagement): every entry when SHOWPERMISSIONFORASPECIFICUSERORALL is All, otherwise
# the entries of EmailOfUserWhoHasAccess; with their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $params = @{ Identity = $%id%EmailOfMailbox%id% }
    if ($%id%SHOWPERMISSIONFORASPECIFICUSERORALL%id% -ne 'All') { $params.Trustee = $%id%EmailOfUserWhoHasAccess%id% }
    $%id%Permissions%id% = @(Get-RecipientPermission @params -ErrorAction Stop | Select-Object Identity, Trustee, AccessControlType,
        @{ n = 'AccessRights'; e = { @($_.AccessRights) -join ', ' } }, IsInherited)
    $%id%PermissionsEntryCount%id% = $%id%Permissions%id%.Count
    $%id%ResultString%id% = "Found " + $%id%PermissionsEntryCount%id% + " recipient permissions on " + $%id%EmailOfMailbox%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the recipient permissions of " + $%id%EmailOfMailbox%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ Permissions = $%id%Permissions%id%; PermissionsEntryCount = $%id%PermissionsEntryCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
