# Whether the Office 365 tenant's online directory (module MSOnline) holds a security group named
# GroupName: Conditional is True or False.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $found = @(Get-MsolGroup -All -ErrorAction Stop | Where-Object { $_.DisplayName -eq $%id%GroupName%id% -and $_.GroupType -like '*Security' })
    $%id%Conditional%id% = [string]($found.Count -gt 0)
    $%id%ResultString%id% = "The security group " + $%id%GroupName%id% + " exists: " + $%id%Conditional%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not look for the security group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Conditional = $%id%Conditional%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
