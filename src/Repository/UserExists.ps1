# Whether the Office 365 tenant's online directory (Get-MsolUser of module MSOnline) holds the
# user EmailAddress: Conditional is True or False.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $user = Get-MsolUser -UserPrincipalName $%id%EmailAddress%id% -ErrorAction SilentlyContinue
    $%id%Conditional%id% = [string]($null -ne $user)
    $%id%ResultString%id% = "The user " + $%id%EmailAddress%id% + " exists: " + $%id%Conditional%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not look for the user " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Conditional = $%id%Conditional%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
