# What the Office 365 tenant's online directory (Get-MsolGroupMember of module MSOnline) holds on
# the member Emailaddress of the security group GroupName.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $group = @(Get-MsolGroup -All -ErrorAction Stop | Where-Object { $_.DisplayName -eq $%id%GroupName%id% -and $_.GroupType -like '*Security' })
    if ($group.Count -ne 1) { throw ("There is no security group named " + $%id%GroupName%id%) }
    $member = Get-MsolGroupMember -GroupObjectId $group[0].ObjectId -All -ErrorAction Stop | Where-Object { $_.EmailAddress -eq $%id%Emailaddress%id% } | Select-Object -First 1
    if (-not $member) { throw ($%id%Emailaddress%id% + " is not a member of the group") }
    $out = @{ CommonName = [string]$member.CommonName; MemberDisplayedName = [string]$member.DisplayName; UserEmailAddress = [string]$member.EmailAddress
        GroupMemberType = [string]$member.GroupMemberType; IsLicensed = [string]$member.IsLicensed; LastDirSyncTime = [string]$member.LastDirSyncTime
        ObjectId = [string]$member.ObjectId; OverallProvisioningStatus = [string]$member.OverallProvisioningStatus; ValidationStatus = [string]$member.ValidationStatus }
    $%id%ResultString%id% = "Read the member " + $member.EmailAddress + " of the security group " + $group[0].DisplayName
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $out = @{}
    $%id%ResultString%id% = "Could not read the member " + $%id%Emailaddress%id% + " of the security group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
$out.ResultString = $%id%ResultString%id%
$out.Result = $%id%Result%id%
$out
