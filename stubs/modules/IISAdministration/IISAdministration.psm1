# Stand-in for Get-IISAppPool of IISAdministration: the application pools are the files
# <state>/iis/apppools/<name>.json that the WebAdministration stand-in describes and changes, where
# <state> is $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder).

function Get-IISAppPool {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$Name)
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path $root 'iis/apppools'
    if (-not (Test-Path -LiteralPath $folder)) { return }
    foreach ($file in Get-ChildItem -LiteralPath $folder -Filter '*.json' -File) {
        $pool = Get-Content -LiteralPath $file.FullName -Raw | ConvertFrom-Json
        if (-not $Name -or ($Name | Where-Object { $pool.name -like $_ })) {
            [PSCustomObject]@{ Name = $pool.name; State = $pool.state; StartTime = $pool.startTime }
        }
    }
}
