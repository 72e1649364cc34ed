# Deletes the Office 365 user EmailAddress (Remove-MsolUser of module MSOnline); the directory
# keeps it among its deleted users, from where it can be restored.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    Remove-MsolUser -UserPrincipalName $%id%EmailAddress%id% -Force -ErrorAction Stop
    $%id%ResultString%id% = "Deleted the user " + $%id%EmailAddress%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not delete the user " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
