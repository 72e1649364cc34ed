# Whether the user Emailaddress is a member of the security group GroupName of the Office 365
# tenant's online directory (Get-MsolGroupMember of module MSOnline): Conditional is True or False.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $group = @(Get-MsolGroup -All -ErrorAction Stop | Where-Object { $_.DisplayName -eq $%id%GroupName%id% -and $_.GroupType -like '*Security' })
    if ($group.Count -ne 1) { throw ("There is no security group named " + $%id%GroupName%id%) }
    $member = @(Get-MsolGroupMember -GroupObjectId $group[0].ObjectId -All -ErrorAction Stop | Where-Object { $_.EmailAddress -eq $%id%Emailaddress%id% })
    $%id%Conditional%id% = [string]($member.Count -gt 0)
    $%id%ResultString%id% = $%id%Emailaddress%id% + " is a member of " + $group[0].DisplayName + ": " + $%id%Conditional%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not check the members of the security group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Conditional = $%id%Conditional%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
