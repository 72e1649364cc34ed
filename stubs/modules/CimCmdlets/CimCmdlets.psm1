# Stand-in for Get-CimInstance (CimCmdlets): -ClassName, -Filter (WQL conditions "Prop = 'x'"
# and "Prop LIKE 'x%'" joined by AND) and -ComputerName (this computer only). The instances are
# read off this machine each time (Win32Classes.ps1); nothing is stored.

. (Join-Path $PSScriptRoot 'Win32Classes.ps1')

function Test-CimFilter($Instance, [string]$Filter) {
    foreach ($condition in $Filter -split '\s+AND\s+') {
        if ($condition.Trim() -notmatch "^(\w+)\s*(=|LIKE)\s*'([^']*)'$") { throw 'Invalid query' }
        $value = [string]$Instance.($Matches[1])
        if ($Matches[2] -eq '=') {
            if ($value -ne $Matches[3]) { return $false }
        } else {
            $pattern = [System.Management.Automation.WildcardPattern]::Escape($Matches[3]).Replace('%', '*').Replace('_', '?')
            if ($value -notlike $pattern) { return $false }
        }
    }
    $true
}

function Get-CimInstance {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [string]$ClassName,
        [string]$Filter,
        [string[]]$ComputerName = '.'
    )
    foreach ($computer in $ComputerName) {
        if (-not ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer)) {
            $PSCmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
                [System.InvalidOperationException]::new("WinRM cannot complete the operation. Verify that the specified computer name '$computer' is valid and that the computer is accessible over the network."),
                'HRESULT 0x80338126', [System.Management.Automation.ErrorCategory]::ConnectionError, $computer))
            continue
        }
        $reader = "Get-$ClassName"
        if (-not (Get-Command $reader -CommandType Function -ErrorAction SilentlyContinue)) {
            $PSCmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
                [System.InvalidOperationException]::new('Invalid class '), 'HRESULT 0x80041010,Microsoft.Management.Infrastructure.CimCmdlets.GetCimInstanceCommand',
                [System.Management.Automation.ErrorCategory]::MetadataError, $ClassName))
            continue
        }
        foreach ($instance in & $reader) {
            if ($Filter -and -not (Test-CimFilter $instance $Filter)) { continue }
            $instance.PSObject.TypeNames.Insert(0, "Microsoft.Management.Infrastructure.CimInstance#root/cimv2/$ClassName")
            $instance
        }
    }
}
