# Stand-in for Start-MpScan and Update-MpSignature: each call is appended to <state>/defender.json
# under $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder); nothing is scanned
# or downloaded:
#   { "Scans": [ { "ScanType": "QuickScan", "ScanPath": null, "Time": "..." } ],
#     "SignatureUpdates": [ { "UpdateSource": "MicrosoftUpdateServer", "Time": "..." } ] }

function Add-DefenderRecord([string]$List, $Record) {
    $file = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'defender.json'
    $state = if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json -AsHashtable } else { @{} }
    $state[$List] = @($state[$List] | Where-Object { $_ }) + $Record
    ConvertTo-Json -InputObject $state -Depth 4 | Set-Content -LiteralPath $file
}

function Start-MpScan {
    [CmdletBinding()]
    param([ValidateSet('FullScan', 'QuickScan', 'CustomScan')] [string]$ScanType = 'QuickScan', [string]$ScanPath)
    if ($ScanType -eq 'CustomScan' -and -not $ScanPath) { throw 'A custom scan needs the ScanPath parameter.' }
    if ($ScanPath -and -not (Test-Path -LiteralPath $ScanPath)) { throw "The system cannot find the path specified: $ScanPath" }
    Add-DefenderRecord 'Scans' ([ordered]@{ ScanType = $ScanType; ScanPath = $(if ($ScanPath) { $ScanPath }); Time = [datetime]::Now.ToString('o') })
}

function Update-MpSignature {
    [CmdletBinding()]
    param([ValidateSet('InternalDefinitionUpdateServer', 'MicrosoftUpdateServer', 'MMPC', 'FileShares')] [string]$UpdateSource = 'MicrosoftUpdateServer')
    Add-DefenderRecord 'SignatureUpdates' ([ordered]@{ UpdateSource = $UpdateSource; Time = [datetime]::Now.ToString('o') })
}
