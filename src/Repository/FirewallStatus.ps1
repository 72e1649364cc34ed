# The state of the Windows firewall, On or Off, in its domain, private and public profiles
# (Get-NetFirewallProfile); the log also tells the state in the profile in force now, as the
# engine's FirewallUtil reads it from the firewall's COM object (unknown where it cannot be read).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $current = try { if ([PolicyExecutor.FirewallUtil]::getFirewallStatus()) { 'On' } else { 'Off' } } catch { 'unknown' }
    $states = @{}
    foreach ($p in Get-NetFirewallProfile -Name Domain, Private, Public -ErrorAction Stop) {
        $states[$p.Name] = if ([string]$p.Enabled -eq 'True') { 'On' } else { 'Off' }
    }
    $%id%DomainStatus%id% = $states['Domain']
    $%id%PrivateStatus%id% = $states['Private']
    $%id%PublicStatus%id% = $states['Public']
    $msg = "Windows firewall: domain " + $states['Domain'] + ", private " + $states['Private'] + ", public " + $states['Public'] + "; current profile $current"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not read the state of the Windows firewall: " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
