# Stand-in for Get-WindowsUpdate: the updates of <state>/windowsupdate.json under
# $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder) that are not installed
# (and not hidden, unless -IsHidden), as the update search finds them:
#   [ { "Title": "...", "Description": "...", "KBArticleIDs": [ "5034441" ], "MsrcSeverity": "Important",
#       "Categories": [ { "Name": "Windows Server 2019", "Type": "Product" },
#                       { "Name": "Security Updates", "Type": "UpdateClassification" } ],
#       "IsInstalled": false, "IsHidden": false, "Size": 1048576 } ]
# Each result carries the update's properties and KB ("KB" and the first article id), as the
# module's results do. This stand-in holds one machine: the local computer.

function Get-WindowsUpdate {
    [CmdletBinding()]
    param([string[]]$ComputerName, [switch]$MicrosoftUpdate, [switch]$IsHidden, [switch]$IsInstalled)
    foreach ($computer in $ComputerName) {
        if (@('.', 'localhost', '127.0.0.1', [Environment]::MachineName) -notcontains $computer) { throw "$computer`: Unknown failure. The RPC server is unavailable." }
    }
    $file = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'windowsupdate.json'
    $updates = @(if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json })
    foreach ($u in $updates) {
        if ([bool]$u.IsInstalled -ne $IsInstalled.IsPresent -or [bool]$u.IsHidden -ne $IsHidden.IsPresent) { continue }
        $kb = @($u.KBArticleIDs)[0]
        [PSCustomObject]@{
            ComputerName = [Environment]::MachineName; KB = $(if ($kb) { 'KB' + $kb }); Size = $u.Size; Title = $u.Title
            Description = $u.Description; KBArticleIDs = @($u.KBArticleIDs); MsrcSeverity = $u.MsrcSeverity
            Categories = @($u.Categories); IsInstalled = [bool]$u.IsInstalled; IsHidden = [bool]$u.IsHidden
        }
    }
}
