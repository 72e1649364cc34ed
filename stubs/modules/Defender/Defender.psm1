# Stand-in for Start-MpScan and Update-MpSignature: each call is appended to <state>/defender.json
# under $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder); nothing is scanned
# or downloaded:
#   { "Scans": [ { "ScanType": "QuickScan", "Time": "..." } ], "SignatureUpdates": [ { "Time": "..." } ] }

function Add-DefenderRecord([string]$List, $Record) {
    $file = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'defender.json'
    $stored = if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json }
    $state = [ordered]@{ Scans = @($stored.Scans | Where-Object { $_ }); SignatureUpdates = @($stored.SignatureUpdates | Where-Object { $_ }) }
    $state[$List] += $Record
    ConvertTo-Json -InputObject $state -Depth 4 | Set-Content -LiteralPath $file
}

function Start-MpScan {
    [CmdletBinding()]
    param([ValidateSet('FullScan', 'QuickScan')] [string]$ScanType = 'QuickScan')
    Add-DefenderRecord 'Scans' ([ordered]@{ ScanType = $ScanType; Time = [datetime]::Now.ToString('o') })
}

function Update-MpSignature {
    [CmdletBinding()]
    param()
    Add-DefenderRecord 'SignatureUpdates' ([ordered]@{ Time = [datetime]::Now.ToString('o') })
}
