# The services that depend on Service (Get-Service -DependentServices), each with its
# ServiceName, DisplayName and Status.
class ServiceEntry {
    [string]$ServiceName; [string]$DisplayName; [string]$Status
    [string] ToString() { return $this.ServiceName + ' (' + $this.Status + ')' }
}
try {
    $name = $%id%Service%id%
    $service = Get-Service -Name $name -ErrorAction Stop
    $found = @(Get-Service -Name $name -DependentServices -ErrorAction Stop)
    $%id%Dependencies%id% = @($found | ForEach-Object {
        [ServiceEntry]@{ ServiceName = $_.ServiceName; DisplayName = $_.DisplayName; Status = [string]$_.Status }
    })
    $msg = $found.Count.ToString() + " services depend on " + $service.Name
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the services that depend on " + $%id%Service%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
