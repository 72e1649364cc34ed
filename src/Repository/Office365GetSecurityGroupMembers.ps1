# The members of the security group GroupName of the Office 365 tenant's online directory
# (Get-MsolGroupMember of module MSOnline) and their number.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $group = @(Get-MsolGroup -All -ErrorAction Stop | Where-Object { $_.DisplayName -eq $%id%GroupName%id% -and $_.GroupType -like '*Security' })
    if ($group.Count -ne 1) { throw ("There is no security group named " + $%id%GroupName%id%) }
    $%id%GroupMembers%id% = @(Get-MsolGroupMember -GroupObjectId $group[0].ObjectId -All -ErrorAction Stop |
        Select-Object DisplayName, EmailAddress, GroupMemberType, IsLicensed, @{ n = 'ObjectId'; e = { [string]$_.ObjectId } })
    $%id%Rowcount%id% = $%id%GroupMembers%id%.Count
    $%id%ResultString%id% = "The security group " + $group[0].DisplayName + " has " + $%id%Rowcount%id% + " members"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the members of the security group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ GroupMembers = $%id%GroupMembers%id%; Rowcount = $%id%Rowcount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
