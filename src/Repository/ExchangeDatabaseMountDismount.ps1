# Mounts (MountDismount Mount) or dismounts (Dismount) the database Database. Runs in the child
# PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $action = ([string]$%id%MountDismount%id%).Trim()
    if ($action -eq 'Mount') { Mount-Database -Identity $%id%Database%id% -ErrorAction Stop }
    elseif ($action -eq 'Dismount') { Dismount-Database -Identity $%id%Database%id% -Confirm:$false -ErrorAction Stop }
    else { throw ("MountDismount must be Mount or Dismount, not '" + $action + "'") }
    $msg = $action + "ed the database " + $%id%Database%id%
    Log(2, $msg)
    @{ Result = 0 }
} catch {
    $msg = "Could not " + $%id%MountDismount%id% + " the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
