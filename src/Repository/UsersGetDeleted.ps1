# The deleted users of the Office 365 tenant's online directory (Get-MsolUser -ReturnDeletedUsers
# of module MSOnline): the user EmailAddress when ONEORALLDELETEDUSERS is One, all of them when
# it is All; with their number.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    if ($%id%ONEORALLDELETEDUSERS%id% -eq 'All') { $users = Get-MsolUser -ReturnDeletedUsers -All -ErrorAction Stop }
    else { $users = Get-MsolUser -ReturnDeletedUsers -UserPrincipalName $%id%EmailAddress%id% -ErrorAction Stop }
    $%id%DeletedUsers%id% = @($users | Select-Object DisplayName, UserPrincipalName, @{ n = 'ObjectId'; e = { [string]$_.ObjectId } },
        @{ n = 'DeletedDate'; e = { [string]$_.SoftDeletionTimestamp } })
    $%id%DeletedUsersCount%id% = $%id%DeletedUsers%id%.Count
    $%id%ResultString%id% = "Found " + $%id%DeletedUsersCount%id% + " deleted users"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the deleted users: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ DeletedUsers = $%id%DeletedUsers%id%; DeletedUsersCount = $%id%DeletedUsersCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
