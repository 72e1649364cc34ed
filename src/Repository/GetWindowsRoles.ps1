# The roles and role services of this server (Get-WindowsFeature of the ServerManager module): the
# numeric id, the name, whether it is a role (not a role service) and the parent's name.
class RoleItem {
    $ID; [string]$Name; [bool]$IsRole; [string]$Parent
    [string] ToString() { return $this.Name + $(if ($this.Parent) { ' (' + $this.Parent + ')' } else { '' }) }
}
try {
    $roles = @(Get-WindowsFeature -ErrorAction Stop | Where-Object { 'Role', 'Role Service' -contains $_.FeatureType } | ForEach-Object {
        [RoleItem]@{ ID = $_.AdditionalInfo.NumericId; Name = $_.Name; IsRole = $_.FeatureType -eq 'Role'; Parent = $_.Parent }
    })
    $%id%AvailableRoles%id% = $roles
    $msg = 'Found ' + $roles.Count + ' roles and role services'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not list the Windows roles: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
