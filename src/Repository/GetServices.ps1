# Lists the services of Computer (Get-Service) whose status is State; an empty State or All
# lists every service. Each item: Name, DisplayName, StartMode (the startup type), State and
# Status (the service status), Path (the binary path).
class ServiceItem {
    [string]$Name; [string]$DisplayName; [string]$StartMode; [string]$State; [string]$Status; [string]$Path
    [string] ToString() { return $this.Name + ' (' + $this.State + ', ' + $this.StartMode + ')' }
}
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = '.' }
    $state = $%id%State%id%
    $found = @(Get-Service -ComputerName $computer -ErrorAction Stop)
    if (-not [string]::IsNullOrEmpty($state) -and $state -ne 'All') {
        $found = @($found | Where-Object { [string]$_.Status -eq $state })
    }
    $%id%Services%id% = @($found | ForEach-Object {
        [ServiceItem]@{ Name = $_.Name; DisplayName = $_.DisplayName; StartMode = [string]$_.StartType;
            State = [string]$_.Status; Status = [string]$_.Status; Path = $_.BinaryPathName }
    })
    $msg = "Found " + $found.Count + " services on " + $computer
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the services of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
