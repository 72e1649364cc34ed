# Every role group of Exchange Online (Get-RoleGroup of module ExchangeOnlineManagement) and
# their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $%id%RoleGroups%id% = @(Get-RoleGroup -ResultSize Unlimited -ErrorAction Stop | Select-Object Name, DisplayName, Description,
        @{ n = 'Members'; e = { @($_.Members) -join ', ' } }, @{ n = 'Roles'; e = { @($_.Roles) -join ', ' } })
    $%id%RoleGroupsCount%id% = $%id%RoleGroups%id%.Count
    $%id%ResultString%id% = "Found " + $%id%RoleGroupsCount%id% + " role groups"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the role groups: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ RoleGroups = $%id%RoleGroups%id%; RoleGroupsCount = $%id%RoleGroupsCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
