# Whether the user EmailAddress holds the administrator role RoleName in the Office 365 tenant's
# online directory (Get-MsolUserRole of module MSOnline): Conditional is True or False.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $roles = @(Get-MsolUserRole -UserPrincipalName $%id%EmailAddress%id% -ErrorAction Stop | Where-Object { $_.Name -eq $%id%RoleName%id% })
    $%id%Conditional%id% = [string]($roles.Count -gt 0)
    $%id%ResultString%id% = $%id%EmailAddress%id% + " holds the role " + $%id%RoleName%id% + ": " + $%id%Conditional%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the roles of " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Conditional = $%id%Conditional%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
