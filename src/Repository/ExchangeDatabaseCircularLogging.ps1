# Turns circular logging of the database Database on (EnableDisable Enable, Enabled or True) or
# off (any other value). Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $enable = $%id%EnableDisable%id% -match '^\s*(Enabled?|True)\s*$'
    Set-MailboxDatabase -Identity $%id%Database%id% -CircularLoggingEnabled $enable -ErrorAction Stop
    $msg = "Circular logging of " + $%id%Database%id% + " is now " + $(if ($enable) { 'on' } else { 'off' })
    Log(2, $msg)
    @{ Result = 0 }
} catch {
    $msg = "Could not set circular logging of " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
