# The permission entries on the folder FolderPath of the Exchange Online mailbox EmailOfMailbox
# (Get-MailboxFolderPermission of module ExchangeOnlineManagement): every entry when
# SHOWPERMISSIONFORASPECIFICUSERORALL is All, otherwise the entry of EmailOfUserWhoNeedsAccess; when
# AccessRightsName is given, only entries holding those rights. With their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $params = @{ Identity = $%id%EmailOfMailbox%id% + ':\' + ([string]$%id%FolderPath%id%).Trim('\', '/') }
    if ($%id%SHOWPERMISSIONFORASPECIFICUSERORALL%id% -ne 'All') { $params.User = $%id%EmailOfUserWhoNeedsAccess%id% }
    $entries = @(Get-MailboxFolderPermission @params -ErrorAction Stop)
    if (-not [string]::IsNullOrEmpty($%id%AccessRightsName%id%)) { $entries = @($entries | Where-Object { @($_.AccessRights) -contains $%id%AccessRightsName%id% }) }
    $%id%Permissions%id% = @($entries | Select-Object FolderName, User, @{ n = 'AccessRights'; e = { @($_.AccessRights) -join ', ' } })
    $%id%PermissionsRecordCount%id% = $%id%Permissions%id%.Count
    $%id%ResultString%id% = "Found " + $%id%PermissionsRecordCount%id% + " permission entries on " + $params.Identity
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the folder permissions of " + $%id%EmailOfMailbox%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ Permissions = $%id%Permissions%id%; PermissionsRecordCount = $%id%PermissionsRecordCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
