# Stand-in for the PowerCLI cmdlets over one file per VMware server in <state>/vmware/<server>.json
# under $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder):
#   { "Port": 443, "Protocol": "https", "Users": { "root": "secret" },
#     "VMs": [ { "Name": "web01", "PowerState": "PoweredOff" } ] }
# PowerState is PoweredOn, PoweredOff or Suspended. A server without a file cannot be reached; a
# user or password the file does not hold cannot log in. The connections of the session are kept
# in $global:DefaultVIServers, as PowerCLI does.

function Get-VIServerFile([string]$Server) {
    $root = if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    Join-Path (Join-Path $root 'vmware') ($Server.ToLowerInvariant() + '.json')
}

function Read-VIServer([string]$Server) {
    $file = Get-VIServerFile $Server
    if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json }
}

function Connect-VIServer {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [string[]]$Server,
        [int]$Port, [ValidateSet('http', 'https')] [string]$Protocol,
        [string]$User, [string]$Password
    )
    foreach ($name in $Server) {
        $record = Read-VIServer $name
        if (-not $record) { throw "Could not resolve the requested VC server '$name'." }
        if (($Port -and $Port -ne [int]$record.Port) -or ($Protocol -and $Protocol -ne $record.Protocol)) {
            throw "Could not connect using the requested protocol to '$name'."
        }
        if (-not $User -or $record.Users.$User -ne $Password) { throw 'Cannot complete login due to an incorrect user name or password.' }
        $connection = [PSCustomObject]@{
            PSTypeName = 'VMware.VimAutomation.ViCore.Impl.V1.VIServerImpl'
            Name = $name; Port = [int]$record.Port; User = $User; IsConnected = $true; SessionId = [guid]::NewGuid().ToString()
        }
        $global:DefaultVIServers = @(@($global:DefaultVIServers) | Where-Object { $_ -and $_.Name -ne $name }) + $connection
        $global:DefaultVIServer = $connection
        $connection
    }
}

function Disconnect-VIServer {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Position = 0)] [object[]]$Server)
    $names = @(if ($Server) { $Server | ForEach-Object { if ($_.Name) { $_.Name } else { [string]$_ } } } else { $global:DefaultVIServer.Name })
    if ($PSCmdlet.ShouldProcess(($names -join ', '), 'Disconnect')) {
        $global:DefaultVIServers = @(@($global:DefaultVIServers) | Where-Object { $_ -and $names -notcontains $_.Name })
        $global:DefaultVIServer = @($global:DefaultVIServers)[-1]
    }
}

function Get-VM {
    [CmdletBinding()]
    param([Parameter(Position = 0)] [string[]]$Name = '*', [object[]]$Server)
    $connections = @(if ($Server) { $Server | ForEach-Object { if ($_.Name) { $_.Name } else { [string]$_ } } } else { @($global:DefaultVIServers) | Where-Object { $_ } | ForEach-Object { $_.Name } })
    if ($connections.Count -eq 0) { throw 'You are not currently connected to any servers. Please connect first using a Connect cmdlet.' }
    foreach ($n in $Name) {
        $found = @(foreach ($s in $connections) {
            foreach ($vm in (Read-VIServer $s).VMs | Where-Object { $_.Name -like $n }) {
                [PSCustomObject]@{ PSTypeName = 'VMware.VimAutomation.ViCore.Impl.V1.VM.UniversalVirtualMachineImpl'; Name = $vm.Name; PowerState = $vm.PowerState; Server = $s }
            }
        })
        if ($found.Count -eq 0 -and -not [System.Management.Automation.WildcardPattern]::ContainsWildcardCharacters($n)) {
            $PSCmdlet.WriteError([System.Management.Automation.ErrorRecord]::new([System.Management.Automation.ItemNotFoundException]::new("VM with name '$n' was not found using the specified filter(s)."),
                'Core_OutputHelper_WriteNotFoundError,VMware.VimAutomation.ViCore.Cmdlets.Commands.GetVM', [System.Management.Automation.ErrorCategory]::ObjectNotFound, $n))
        }
        $found
    }
}

# Moves each VM from one of the states From to the state To in its server's file.
function Set-VMPowerState([object[]]$VM, [string[]]$From, [string]$To) {
    foreach ($v in $VM) {
        $file = Get-VIServerFile $v.Server
        $record = Read-VIServer $v.Server
        $stored = $record.VMs | Where-Object { $_.Name -eq $v.Name } | Select-Object -First 1
        if ($From -notcontains $stored.PowerState) {
            $state = switch ($stored.PowerState) { 'PoweredOn' { 'Powered on' } 'PoweredOff' { 'Powered off' } default { $stored.PowerState } }
            throw "The attempted operation cannot be performed in the current state ($state)."
        }
        $stored.PowerState = $To
        ConvertTo-Json -InputObject $record -Depth 4 | Set-Content -LiteralPath $file
        [PSCustomObject]@{ PSTypeName = 'VMware.VimAutomation.ViCore.Impl.V1.VM.UniversalVirtualMachineImpl'; Name = $v.Name; PowerState = $To; Server = $v.Server }
    }
}

function Start-VM {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Position = 0, Mandatory = $true, ValueFromPipeline = $true)] [object[]]$VM)
    process { if ($PSCmdlet.ShouldProcess(($VM.Name -join ', '), 'Start')) { Set-VMPowerState $VM 'PoweredOff', 'Suspended' 'PoweredOn' } }
}

function Shutdown-VMGuest {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Position = 0, Mandatory = $true, ValueFromPipeline = $true)] [object[]]$VM)
    process {
        if ($PSCmdlet.ShouldProcess(($VM.Name -join ', '), 'Shut down the guest')) {
            Set-VMPowerState $VM 'PoweredOn' 'PoweredOff' | ForEach-Object { [PSCustomObject]@{ VM = $_; State = 'NotRunning' } }
        }
    }
}

function Suspend-VM {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Position = 0, Mandatory = $true, ValueFromPipeline = $true)] [object[]]$VM)
    process { if ($PSCmdlet.ShouldProcess(($VM.Name -join ', '), 'Suspend')) { Set-VMPowerState $VM 'PoweredOn' 'Suspended' } }
}
