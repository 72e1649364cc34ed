# Creates the Office 365 user UserEmailAddress with the password Password and the profile fields
# given (New-MsolUser of module MSOnline); its display name is FirstName LastName. The three
# password flags arrive as True or False.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $params = @{ UserPrincipalName = $%id%UserEmailAddress%id%; Password = $%id%Password%id%; ForceChangePassword = ($%id%ForceChangePassword%id% -eq 'True')
        PasswordNeverExpires = ($%id%PasswordNeverExpires%id% -eq 'True'); StrongPasswordRequired = ($%id%StrongPasswordRequired%id% -eq 'True') }
    $fields = @{ FirstName = $%id%FirstName%id%; LastName = $%id%LastName%id%; Title = $%id%Title%id%; Department = $%id%Department%id%
        Office = $%id%Office%id%; StreetAddress = $%id%StreetAddress%id%; PostalCode = $%id%PostalCode%id%; City = $%id%City%id%; State = $%id%State%id%
        Country = $%id%Country%id%; PhoneNumber = $%id%PhoneNumber%id%; MobilePhone = $%id%MobilePhone%id%; Fax = $%id%Fax%id% }
    foreach ($key in $fields.Keys) { if (-not [string]::IsNullOrEmpty($fields[$key])) { $params[$key] = $fields[$key] } }
    $params.DisplayName = ([string]$%id%FirstName%id% + ' ' + [string]$%id%LastName%id%).Trim()
    if (-not $params.DisplayName) { $params.DisplayName = $%id%UserEmailAddress%id%.Split('@')[0] }
    New-MsolUser @params -ErrorAction Stop | Out-Null
    $%id%ResultString%id% = "Created the user " + $%id%UserEmailAddress%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not create the user " + $%id%UserEmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
