# The administrator roles of the Office 365 tenant's online directory (Get-MsolRole of module
# MSOnline) and their number.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $%id%SecurityRoles%id% = @(Get-MsolRole -ErrorAction Stop | Select-Object Name, Description, @{ n = 'ObjectId'; e = { [string]$_.ObjectId } })
    $%id%SecurityRolesCount%id% = $%id%SecurityRoles%id%.Count
    $%id%ResultString%id% = "The tenant has " + $%id%SecurityRolesCount%id% + " roles"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the roles: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ SecurityRoles = $%id%SecurityRoles%id%; SecurityRolesCount = $%id%SecurityRolesCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
