# Suspends the virtual machine VMGuest of the VMware server VMServer (PowerCLI:
# Connect-VIServer as UserName with Password, on VMServerPort with VMServerProtocol when given,
# then Suspend-VM), and disconnects.
$server = $null
try {
    Import-Module VMware.VimAutomation.Core -ErrorAction Stop
    $connect = @{ Server = $%id%VMServer%id%; User = $%id%UserName%id%; Password = $%id%Password%id%; ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty($%id%VMServerPort%id%)) { $connect.Port = [int]$%id%VMServerPort%id% }
    if (-not [string]::IsNullOrEmpty($%id%VMServerProtocol%id%)) { $connect.Protocol = $%id%VMServerProtocol%id% }
    $server = Connect-VIServer @connect
    $vm = Get-VM -Name $%id%VMGuest%id% -Server $server -ErrorAction Stop
    $suspended = Suspend-VM -VM $vm -Confirm:$false -ErrorAction Stop
    $msg = 'The guest ' + $%id%VMGuest%id% + ' on ' + $%id%VMServer%id% + ' is ' + $suspended.PowerState
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not suspend the guest ' + $%id%VMGuest%id% + ' on ' + $%id%VMServer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
} finally {
    if ($server) { Disconnect-VIServer -Server $server -Confirm:$false -ErrorAction SilentlyContinue }
}
