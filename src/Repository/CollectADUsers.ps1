# Collects the domain of this computer with its users, groups and group memberships (users in
# groups, groups in groups) through the engine's CollectADUsersHelper, which reads the directory
# with System.DirectoryServices: Windows only. Computer is only logged.
try {
    $details = [PolicyExecutor.CollectADUsersHelper]::CollectADDetails()
    if (-not $details.Domain -or -not $details.Domain.Name) { throw 'the domain of this computer could not be read' }
    $%id%Domain%id% = $details.Domain
    $%id%Users%id% = $details.Users
    $%id%Groups%id% = $details.Groups
    $%id%Group_Users%id% = $details.Group_Users
    $%id%Group_Groups%id% = $details.Group_Groups
    $msg = "Collected " + $details.Users.Count + " users and " + $details.Groups.Count + " groups of " + $details.Domain.Name + " for " + $%id%Computer%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not collect the users of the domain: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
