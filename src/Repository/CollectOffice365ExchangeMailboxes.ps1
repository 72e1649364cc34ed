# Collects the Exchange Online organization of the Office 365 tenant and its mailboxes with their
# statistics (Get-OrganizationConfig, Get-Mailbox and Get-MailboxStatistics of module
# ExchangeOnlineManagement) for the results cache, with the GUIDs the cache keys them by.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $org = Get-OrganizationConfig -ErrorAction Stop
    $%id%Organization%id% = [pscustomobject]@{ Name = $org.Name; Guid = [string]$org.Guid; IsOffice365 = 'True' }
    $%id%Mailboxes%id% = @(Get-Mailbox -ResultSize Unlimited -ErrorAction Stop | ForEach-Object {
        $stats = Get-MailboxStatistics -Identity $_.PrimarySmtpAddress -ErrorAction Stop
        [pscustomobject]@{ Name = $_.Name; OrganizationGuid = [string]$org.Guid; Guid = [string]$_.Guid; MailboxGuid = [string]$_.ExchangeGuid
            EmailAddress = $_.PrimarySmtpAddress; MailboxSize = [string]$stats.TotalItemSize; ExchangeVersion = [string]$_.ExchangeVersion
            MailboxEntries = $stats.ItemCount; DisconnectedDate = $stats.DisconnectDate; IsQuarantined = [string]$stats.IsQuarantined
            DeletedItemCount = $stats.DeletedItemCount; StorageLimitStatus = [string]$stats.StorageLimitStatus } })
    $%id%ResultString%id% = "Collected " + $%id%Mailboxes%id%.Count + " mailboxes of " + $org.Name
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not collect the Exchange Online mailboxes: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ Organization = $%id%Organization%id%; Mailboxes = $%id%Mailboxes%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
