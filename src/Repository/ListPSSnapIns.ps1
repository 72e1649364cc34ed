# The PowerShell snap-ins of Computer: the registered ones (Get-PSSnapin -Registered) where
# PowerShell has snap-ins, otherwise (PowerShell 7) their equivalent: the snap-ins the cmdlets come
# from and the loaded modules.
# ModuleList: the modules and snap-ins installed, as the engine's PSSnapInsAndModules finds them in
# Windows PowerShell's module folders and registry, or else the names of the modules on
# PSModulePath; Capabilities: the flags PSSnapInsAndModules reads off them.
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
    $modules = [PolicyExecutor.PSSnapInsAndModules]::GetAllSnapInsAndModules()
    if ([string]::IsNullOrEmpty($modules)) { $modules = (@(Get-Module -ListAvailable | ForEach-Object { $_.Name } | Sort-Object -Unique)) -join ',' }
    $%id%PSSnapInList%id% = $snapIns
    $%id%ModuleList%id% = $modules
    $%id%Capabilities%id% = [double][int][PolicyExecutor.PSSnapInsAndModules]::GetCapabilities()
    $msg = 'Snap-ins on ' + $computer + ': ' + (($snapIns | ForEach-Object { $_.Name }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not list the snap-ins of ' + $%id%Computer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
