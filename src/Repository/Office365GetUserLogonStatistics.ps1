# The latest logon to the Exchange Online mailbox EmailAddress (Get-LogonStatistics of module
# ExchangeOnlineManagement), one output per property.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $logon = Get-LogonStatistics -Identity $%id%EmailAddress%id% -ErrorAction Stop | Sort-Object LogonTime -Descending | Select-Object -First 1
    if (-not $logon) { throw "The mailbox has no logons" }
    $out = @{}
    foreach ($name in 'RunspaceId', 'AdapterSpeed', 'ClientIPAddress', 'ClientMode', 'ClientName', 'ClientVersion', 'CodePage', 'CurrentOpenAttachments',
        'CurrentOpenFolders', 'CurrentOpenMessages', 'FolderOperationCount', 'FullMailboxDirectoryName', 'FullUserDirectoryName', 'HostAddress',
        'LastAccessTime', 'Latency', 'LocaleID', 'LogonTime', 'MACAddress', 'MessagingOperationCount', 'OtherOperationCount', 'ProgressOperationCount',
        'RPCCallsSucceeded', 'StreamOperationCount', 'TableOperationCount', 'TotalOperationCount', 'TransferOperationCount', 'UserName',
        'Windows2000Account', 'ApplicationId', 'SessionId', 'ServerName', 'DatabaseName', 'Identity', 'MapiIdentity', 'OriginatingServer', 'IsValid') {
        if ($null -ne $logon.$name) { $out[$name] = $logon.$name }
    }
    $%id%ResultString%id% = "The latest logon to " + $%id%EmailAddress%id% + " was at " + $logon.LogonTime
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $out = @{}
    $%id%ResultString%id% = "Could not read the logons of the mailbox " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
$out.ResultString = $%id%ResultString%id%
$out.Result = $%id%Result%id%
$out
