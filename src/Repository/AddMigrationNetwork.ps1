# Adds the network Subnet (such as 192.168.10.0/24) to the networks this Hyper-V host takes for
# live migration (Add-VMMigrationNetwork), with the priority Priority when given (lower first).
try {
    $subnet = $%id%Subnet%id%
    $params = @{ Subnet = $subnet; ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty([string]$%id%Priority%id%)) { $params.Priority = [uint32][double]$%id%Priority%id% }
    $network = Add-VMMigrationNetwork @params -PassThru
    $msg = "Added the migration network " + $network.Subnet + " with priority " + $network.Priority
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add the migration network " + $%id%Subnet%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
