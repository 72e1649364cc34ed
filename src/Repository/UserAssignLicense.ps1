# Gives the Office 365 user EmailAddress the usage location UsageLocation and the licence plan
# AccountSKU (Set-MsolUser and Set-MsolUserLicense of module MSOnline).
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    Set-MsolUser -UserPrincipalName $%id%EmailAddress%id% -UsageLocation $%id%UsageLocation%id% -ErrorAction Stop
    Set-MsolUserLicense -UserPrincipalName $%id%EmailAddress%id% -AddLicenses $%id%AccountSKU%id% -ErrorAction Stop
    $%id%ResultString%id% = "Assigned the licence " + $%id%AccountSKU%id% + " to " + $%id%EmailAddress%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not assign the licence " + $%id%AccountSKU%id% + " to " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
