# The explicit (not inherited) permissions on Exchange Online mailboxes (Get-MailboxPermission of
# module ExchangeOnlineManagement), with their number. The scope ACCESSTOASPECIFICMAILBOXORALL
# reads as its words: "Oneuser..." keeps the entries of the user EmailAddress ("Alluser..." those
# of everyone), "...specificmailbox..." looks at the mailbox Mailboxtocheck ("...allmailboxes..." at
# every mailbox), "...specificrole" keeps the entries holding the right AccessRole ("...anyrole"
# any right).
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $scope = [string]$%id%ACCESSTOASPECIFICMAILBOXORALL%id%
    if ($scope -like '*specificmailbox*') { $mailboxes = @($%id%Mailboxtocheck%id%) }
    else { $mailboxes = @(Get-Mailbox -ResultSize Unlimited -ErrorAction Stop | ForEach-Object PrimarySmtpAddress) }
    $params = @{}
    if ($scope -like 'Oneuser*') { $params.User = $%id%EmailAddress%id% }
    $entries = @($mailboxes | ForEach-Object { Get-MailboxPermission -Identity $_ @params -ErrorAction Stop } |
        Where-Object { -not $_.IsInherited -and $_.User -ne 'NT AUTHORITY\SELF' })
    if ($scope -like '*specificrole') { $entries = @($entries | Where-Object { @($_.AccessRights) -contains $%id%AccessRole%id% }) }
    $%id%Permission%id% = @($entries | Select-Object Identity, User, @{ n = 'AccessRights'; e = { @($_.AccessRights) -join ', ' } }, Deny)
    $%id%PermissionRecordCount%id% = $%id%Permission%id%.Count
    $%id%ResultString%id% = "Found " + $%id%PermissionRecordCount%id% + " explicit mailbox permissions"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the mailbox permissions: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ Permission = $%id%Permission%id%; PermissionRecordCount = $%id%PermissionRecordCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
