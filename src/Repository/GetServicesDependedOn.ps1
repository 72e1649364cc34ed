# The services that Service depends on (Get-Service -RequiredServices), each with its
# ServiceName, DisplayName and Status.
class ServiceEntry {
    [string]$ServiceName; [string]$DisplayName; [string]$Status
    [string] ToString() { return $this.ServiceName + ' (' + $this.Status + ')' }
}
try {
    $name = $%id%Service%id%
    $service = Get-Service -Name $name -ErrorAction Stop
    $found = @(Get-Service -Name $name -RequiredServices -ErrorAction Stop)
    $%id%DependsOn%id% = @($found | ForEach-Object {
        [ServiceEntry]@{ ServiceName = $_.ServiceName; DisplayName = $_.DisplayName; Status = [string]$_.Status }
    })
    $msg = $service.Name + " depends on " + $found.Count + " services"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the services that " + $%id%Service%id% + " depends on: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
