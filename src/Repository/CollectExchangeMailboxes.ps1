# Collects, for the results cache, the Exchange organization, the roles of this server and its
# mailboxes (connected and disconnected) with their sizes and states. Runs in the child PowerShell
# and hands back one table of outputs.
function New-MailboxRow($Mailbox, $Stats, [string]$OrgGuid) {
    [PSCustomObject]@{
        Name               = $Stats.DisplayName
        OrganizationGuid   = $OrgGuid
        Guid               = $(if ($Mailbox) { $Mailbox.Guid.ToString() } else { $Stats.MailboxGuid.ToString() })
        MailboxGuid        = $Stats.MailboxGuid.ToString()
        EmailAddress       = $(if ($Mailbox) { [string]$Mailbox.PrimarySmtpAddress } else { '' })
        MailboxSize        = $Stats.TotalItemSize.ToString()
        ExchangeVersion    = $(if ($Mailbox) { [string]$Mailbox.ExchangeVersion } else { '' })
        MailboxEntries     = $Stats.ItemCount
        DisconnectedDate   = $Stats.DisconnectDate
        IsQuarantined      = $Stats.IsQuarantined
        DeletedItemCount   = $Stats.DeletedItemCount
        StorageLimitStatus = [string]$Stats.StorageLimitStatus
    }
}

try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $org = Get-OrganizationConfig -ErrorAction Stop
    $orgGuid = $org.Guid.ToString()
    $server = Get-ExchangeServer -Identity ([Environment]::MachineName) -ErrorAction Stop
    $organization = [PSCustomObject]@{ Name = $org.Name; Guid = $orgGuid }
    $details = [PSCustomObject]@{
        OrganizationGuid = $orgGuid; MailboxRole = $server.IsMailboxServer; ClientAccessRole = $server.IsClientAccessServer
        HubTransportRole = $server.IsHubTransportServer; EdgeTransportRole = $server.IsEdgeServer; UnifiedMessagingRole = $server.IsUnifiedMessagingServer
    }
    $rows = @(foreach ($mailbox in Get-Mailbox -Server $server.Name -ResultSize Unlimited -ErrorAction Stop) {
        New-MailboxRow $mailbox (Get-MailboxStatistics -Identity $mailbox.Identity -ErrorAction Stop) $orgGuid
    })
    $rows += @(foreach ($stats in Get-MailboxStatistics -Server $server.Name -ErrorAction Stop | Where-Object { $_.DisconnectDate }) {
        New-MailboxRow $null $stats $orgGuid
    })
    $msg = "Collected " + $rows.Count + " mailboxes of the server " + $server.Name + " in the organization " + $org.Name
    Log(2, $msg)
    @{ Organization = $organization; ServerDetails = $details; Mailboxes = $rows; Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not collect the Exchange mailboxes: " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
