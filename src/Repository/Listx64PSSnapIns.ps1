# The PowerShell snap-ins of Computer as the 64-bit PowerShell sees them: the registered ones
# (Get-PSSnapin -Registered) where PowerShell has snap-ins, otherwise (PowerShell 7) their
# equivalent: the snap-ins the cmdlets come from and the loaded modules. Runs in the child
# PowerShell and hands back @{ PSSnapInList; Result; ResultString }.
class SnapIn {
    [string]$Name; [string]$Version; [string]$PSVersion; [string]$Description
    [string] ToString() { return $this.Name + ' ' + $this.Version }
}
try {
    $computer = $%id%Computer%id%
    $list = {
        if (Get-Command -Name Get-PSSnapin -ErrorAction SilentlyContinue) {
            Get-PSSnapin -Registered | ForEach-Object { @{ Name = $_.Name; Version = [string]$_.Version; PSVersion = [string]$_.PSVersion; Description = $_.Description } }
        } else {
            Get-Command -CommandType Cmdlet | ForEach-Object { $_.PSSnapIn } | Where-Object { $_ } | Sort-Object Name -Unique | ForEach-Object {
                @{ Name = $_.Name; Version = [string]$_.Version; PSVersion = [string]$_.PSVersion; Description = $_.Description }
            }
            Get-Module | ForEach-Object { @{ Name = $_.Name; Version = [string]$_.Version; PSVersion = [string]$_.PowerShellVersion; Description = $_.Description } }
        }
    }
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $found = & $list
    } else {
        $found = Invoke-Command -ComputerName $computer -ScriptBlock $list -ErrorAction Stop
    }
    $snapIns = @($found | ForEach-Object { [SnapIn]$_ })
    $msg = 'Snap-ins of the 64-bit PowerShell on ' + $computer + ': ' + (($snapIns | ForEach-Object { $_.Name }) -join ', ')
    Log(2, $msg)
    @{ PSSnapInList = $snapIns; Result = 0; ResultString = $msg }
} catch {
    $msg = 'Could not list the snap-ins of ' + $%id%Computer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
