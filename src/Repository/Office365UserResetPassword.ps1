# Sets the password of the Office 365 user EmailAddress to NewPassword (Set-MsolUserPassword of
# module MSOnline); with ForcePassword True the user must change it at the next sign-in.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    Set-MsolUserPassword -UserPrincipalName $%id%EmailAddress%id% -NewPassword $%id%NewPassword%id% -ForceChangePassword ($%id%ForcePassword%id% -eq 'True') -ErrorAction Stop | Out-Null
    $%id%ResultString%id% = "Reset the password of " + $%id%EmailAddress%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not reset the password of " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
