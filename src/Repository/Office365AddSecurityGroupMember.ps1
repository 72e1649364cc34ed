# Adds the user SEmailAddress to the security group GroupName of the Office 365 tenant's online
# directory (Add-MsolGroupMember of module MSOnline).
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $group = @(Get-MsolGroup -All -ErrorAction Stop | Where-Object { $_.DisplayName -eq $%id%GroupName%id% -and $_.GroupType -like '*Security' })
    if ($group.Count -ne 1) { throw ("There is no security group named " + $%id%GroupName%id%) }
    $user = Get-MsolUser -UserPrincipalName $%id%SEmailAddress%id% -ErrorAction Stop
    Add-MsolGroupMember -GroupObjectId $group[0].ObjectId -GroupMemberType User -GroupMemberObjectId $user.ObjectId -ErrorAction Stop
    $%id%ResultString%id% = "Added " + $user.UserPrincipalName + " to the security group " + $group[0].DisplayName
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not add " + $%id%SEmailAddress%id% + " to the security group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
