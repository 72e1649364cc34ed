# Finds the recipient (mailbox or group) that owns the email address Email and returns its
# directory attributes. Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $r = Get-Recipient -Identity $%id%Email%id% -ErrorAction Stop
    $msg = "The address " + $%id%Email%id% + " belongs to " + $r.Identity
    Log(2, $msg)
    @{ DistinguishedName = [string]$r.DistinguishedName; EmailAddresses = (@($r.EmailAddresses | ForEach-Object { [string]$_ }) -join ', ')
        FirstName = [string]$r.FirstName; LastName = [string]$r.LastName; Identity = [string]$r.Identity
        OrganizationalUnit = [string]$r.OrganizationalUnit; SamAccountName = [string]$r.SamAccountName
        RecipientType = [string]$r.RecipientType; WhenCreated = [string]$r.WhenCreated; Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not find the owner of " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
