# Creates the Exchange Online mailbox Name with the alias Alias (New-Mailbox of module
# ExchangeOnlineManagement): a shared mailbox when SharedOrRoom is Shared, a room mailbox when it
# is Room.
try {
    if (@('Shared', 'Room') -notcontains $%id%SharedOrRoom%id%) { throw ("SharedOrRoom must be Shared or Room, not " + $%id%SharedOrRoom%id%) }
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $params = @{ Name = $%id%Name%id%; Alias = $%id%Alias%id%; ($%id%SharedOrRoom%id%) = $true }
    $mailbox = New-Mailbox @params -ErrorAction Stop
    $%id%ResultString%id% = "Created the " + $%id%SharedOrRoom%id% + " mailbox " + $mailbox.PrimarySmtpAddress
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not create the mailbox " + $%id%Name%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
