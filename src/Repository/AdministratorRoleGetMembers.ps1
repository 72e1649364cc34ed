# The members of the Office 365 administrator role RoleName (Get-MsolRoleMember of the tenant's
# online directory, module MSOnline), signed in as the tenant's administrator. Runs in the child
# PowerShell and hands its outputs back in one Hashtable.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $role = Get-MsolRole -RoleName $%id%RoleName%id% -ErrorAction Stop
    $members = @(Get-MsolRoleMember -RoleObjectId $role.ObjectId -All -ErrorAction Stop | Select-Object DisplayName, EmailAddress, RoleMemberType, IsLicensed, ObjectId)
    $%id%RoleMembers%id% = $members
    $%id%RoleMembersCount%id% = $members.Count
    $%id%ResultString%id% = "The role " + $role.Name + " has " + $members.Count + " members"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the members of the role " + $%id%RoleName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ RoleMembers = $%id%RoleMembers%id%; RoleMembersCount = $%id%RoleMembersCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
