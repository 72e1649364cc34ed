# Changes the Office 365 user UserEmailAddress (Set-MsolUser of module MSOnline): the profile
# fields given, the two password flags (True or False) and, when Password is given, its password
# (Set-MsolUserPassword).
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $params = @{ UserPrincipalName = $%id%UserEmailAddress%id%; PasswordNeverExpires = ($%id%PasswordNeverExpires%id% -eq 'True')
        StrongPasswordRequired = ($%id%StrongPasswordRequired%id% -eq 'True') }
    $fields = @{ FirstName = $%id%FirstName%id%; LastName = $%id%LastName%id%; Title = $%id%Title%id%; Department = $%id%Department%id%
        Office = $%id%Office%id%; StreetAddress = $%id%StreetAddress%id%; PostalCode = $%id%PostalCode%id%; City = $%id%City%id%; State = $%id%State%id%
        Country = $%id%Country%id%; PhoneNumber = $%id%PhoneNumber%id%; MobilePhone = $%id%MobilePhone%id%; Fax = $%id%Fax%id% }
    foreach ($key in $fields.Keys) { if (-not [string]::IsNullOrEmpty($fields[$key])) { $params[$key] = $fields[$key] } }
    Set-MsolUser @params -ErrorAction Stop
    if (-not [string]::IsNullOrEmpty($%id%Password%id%)) {
        Set-MsolUserPassword -UserPrincipalName $%id%UserEmailAddress%id% -NewPassword $%id%Password%id% -ErrorAction Stop | Out-Null
    }
    $%id%ResultString%id% = "Changed the user " + $%id%UserEmailAddress%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not change the user " + $%id%UserEmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
