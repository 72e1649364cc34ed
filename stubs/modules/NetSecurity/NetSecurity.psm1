# Stand-in for the NetSecurity firewall cmdlets over one JSON file, <state>/firewall.json, where
# <state> is $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder):
#   { "Profiles": { "Domain": { "Enabled": "True", "DefaultInboundAction": "NotConfigured", "DefaultOutboundAction": "NotConfigured" },
#                   "Private": { ... }, "Public": { ... } },
#     "Rules": [ { "Name": "{guid}", "DisplayName": "Web", "Direction": "Inbound", "Action": "Allow", "Enabled": "True",
#                  "Profile": "Any", "Group": "", "Protocol": "TCP", "LocalPort": [ "8080" ] } ] }
# A profile the file does not hold has the settings Windows gives it (on; the actions not
# configured, which block what comes in and allow what goes out). Rules are matched by Name (their
# id) or DisplayName without regard to case.

function Read-Firewall {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $path = Join-Path $root 'firewall.json'
    $firewall = if (Test-Path -LiteralPath $path) { Get-Content -LiteralPath $path -Raw | ConvertFrom-Json -AsHashtable } else { [ordered]@{} }
    if (-not $firewall.Profiles) { $firewall.Profiles = [ordered]@{} }
    foreach ($name in 'Domain', 'Private', 'Public') {
        if (-not $firewall.Profiles[$name]) { $firewall.Profiles[$name] = [ordered]@{ Enabled = 'True'; DefaultInboundAction = 'NotConfigured'; DefaultOutboundAction = 'NotConfigured' } }
    }
    $firewall.Rules = @($firewall.Rules | Where-Object { $_ })
    $firewall.Path = $path
    $firewall
}

function Save-Firewall($Firewall) {
    $path = $Firewall.Path
    $Firewall.Remove('Path')
    New-Item -ItemType Directory -Path (Split-Path -Parent $path) -Force | Out-Null
    ConvertTo-Json -InputObject $Firewall -Depth 5 | Set-Content -LiteralPath $path
}

# The error the cmdlets of CIM classes give when nothing matches.
function Write-NotFound($Cmdlet, [string]$Class, [string]$Property, [string]$Value) {
    $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
        [System.InvalidOperationException]::new("No $Class objects found with property '$Property' equal to '$Value'.  Verify the value of the property and retry."),
        "CmdletizationQuery_NotFound_$Property,$($Cmdlet.MyInvocation.MyCommand.Name)", [System.Management.Automation.ErrorCategory]::ObjectNotFound, $Value))
}

function Select-Profile($Firewall, [string[]]$Name, $Cmdlet) {
    foreach ($n in $Name) {
        $key = @($Firewall.Profiles.Keys) | Where-Object { $_ -eq $n } | Select-Object -First 1
        if ($key) { $key } else { Write-NotFound $Cmdlet 'MSFT_NetFirewallProfile' 'Name' $n }
    }
}

function ConvertTo-Rule($Rule) {
    [PSCustomObject]@{
        PSTypeName = 'Microsoft.Management.Infrastructure.CimInstance#root/standardcimv2/MSFT_NetFirewallRule'
        Name = $Rule.Name; DisplayName = $Rule.DisplayName; Direction = $Rule.Direction; Action = $Rule.Action
        Enabled = $Rule.Enabled; Profile = $Rule.Profile; Group = $Rule.Group
    }
}

function Get-NetFirewallProfile {
    [CmdletBinding()]
    param([Parameter(Position = 0)][Alias('Profile')][string[]]$Name)
    $firewall = Read-Firewall
    if (-not $Name) { $Name = @($firewall.Profiles.Keys) }
    foreach ($key in Select-Profile $firewall $Name $PSCmdlet) {
        $p = $firewall.Profiles[$key]
        [PSCustomObject]@{
            PSTypeName = 'Microsoft.Management.Infrastructure.CimInstance#root/standardcimv2/MSFT_NetFirewallProfile'
            Name = $key; Enabled = $p.Enabled; DefaultInboundAction = $p.DefaultInboundAction; DefaultOutboundAction = $p.DefaultOutboundAction
        }
    }
}

function Set-NetFirewallProfile {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][Alias('Profile')][string[]]$Name,
        [ValidateSet('True', 'False', 'NotConfigured')][string]$Enabled)
    $firewall = Read-Firewall
    foreach ($key in Select-Profile $firewall $Name $PSCmdlet) {
        if ($PSBoundParameters.ContainsKey('Enabled')) { $firewall.Profiles[$key].Enabled = $Enabled }
    }
    Save-Firewall $firewall
}

function Get-NetFirewallRule {
    [CmdletBinding()]
    param([string[]]$DisplayName)
    $firewall = Read-Firewall
    if (-not $DisplayName) { return $firewall.Rules | ForEach-Object { ConvertTo-Rule $_ } }
    foreach ($n in $DisplayName) {
        $found = @($firewall.Rules | Where-Object { $_.DisplayName -eq $n })
        if ($found.Count -eq 0) { Write-NotFound $PSCmdlet 'MSFT_NetFirewallRule' 'DisplayName' $n }
        $found | ForEach-Object { ConvertTo-Rule $_ }
    }
}

function New-NetFirewallRule {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$DisplayName, [ValidateSet('Inbound', 'Outbound')][string]$Direction = 'Inbound',
        [string]$Protocol = 'Any', [string[]]$LocalPort = @('Any'), [ValidateSet('Allow', 'Block')][string]$Action = 'Allow')
    if ($PSBoundParameters.ContainsKey('LocalPort') -and $Protocol -notin 'TCP', 'UDP') {
        $PSCmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
            [System.ArgumentException]::new('The port filter is invalid: ports can be given only for the protocols TCP and UDP.'),
            'HRESULT 0x80070057,New-NetFirewallRule', [System.Management.Automation.ErrorCategory]::InvalidArgument, $Protocol))
        return
    }
    $firewall = Read-Firewall
    $rule = [ordered]@{
        Name = '{' + [guid]::NewGuid() + '}'; DisplayName = $DisplayName; Direction = $Direction; Action = $Action; Enabled = 'True'
        Profile = 'Any'; Group = ''; Protocol = $Protocol.ToUpperInvariant(); LocalPort = @($LocalPort)
    }
    $firewall.Rules = @($firewall.Rules) + $rule
    Save-Firewall $firewall
    ConvertTo-Rule $rule
}

function Remove-NetFirewallRule {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string[]]$Name)
    $firewall = Read-Firewall
    foreach ($n in $Name) {
        if (-not ($firewall.Rules | Where-Object { $_.Name -eq $n })) { Write-NotFound $PSCmdlet 'MSFT_NetFirewallRule' 'InstanceID' $n; continue }
        $firewall.Rules = @($firewall.Rules | Where-Object { $_.Name -ne $n })
    }
    Save-Firewall $firewall
}

function Get-NetFirewallPortFilter {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, ValueFromPipeline = $true)]$AssociatedNetFirewallRule)
    process {
        foreach ($r in $AssociatedNetFirewallRule) {
            $rule = (Read-Firewall).Rules | Where-Object { $_.Name -eq $r.Name } | Select-Object -First 1
            [PSCustomObject]@{
                PSTypeName = 'Microsoft.Management.Infrastructure.CimInstance#root/standardcimv2/MSFT_NetProtocolPortFilter'
                InstanceID = $rule.Name; Protocol = $rule.Protocol; LocalPort = $rule.LocalPort; RemotePort = 'Any'
            }
        }
    }
}
