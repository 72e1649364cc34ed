# Whether Exchange Online holds the mailbox EmailAddress (Get-Mailbox of module
# ExchangeOnlineManagement): Conditional is True or False.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%EmailAddress%id% -ErrorAction SilentlyContinue
    $%id%Conditional%id% = [string]($null -ne $mailbox)
    $%id%ResultString%id% = "The mailbox " + $%id%EmailAddress%id% + " exists: " + $%id%Conditional%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not look for the mailbox " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ Conditional = $%id%Conditional%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
