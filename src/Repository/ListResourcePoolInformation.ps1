# The resource pools of this host, of every type (Get-VMResourcePool), and their number.
try {
    $pools = @(Get-VMResourcePool -ErrorAction Stop)
    $%id%ResourcePool%id% = $pools
    $%id%ResourcePoolRowCount%id% = $pools.Count
    $msg = "Found " + $pools.Count + " resource pools"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the resource pools: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
