# Stand-in for Get-WindowsUpdate: the updates of <state>/windowsupdate.json under
# $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder) that are neither
# installed nor hidden, as the update search finds them:
#   [ { "Title": "...", "Description": "...", "KBArticleIDs": [ "5034441" ], "MsrcSeverity": "Important",
#       "Categories": [ { "Name": "Windows Server 2019", "Type": "Product" },
#                       { "Name": "Security Updates", "Type": "UpdateClassification" } ],
#       "IsInstalled": false, "IsHidden": false, "Size": 1048576 } ]
# Each result carries the update's properties and KB ("KB" and the first article id), as the
# module's results do.

function Get-WindowsUpdate {
    [CmdletBinding()]
    param()
    $file = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'windowsupdate.json'
    $updates = @(if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json })
    foreach ($u in $updates) {
        if ($u.IsInstalled -or $u.IsHidden) { continue }
        $kb = @($u.KBArticleIDs)[0]
        [PSCustomObject]@{
            ComputerName = [Environment]::MachineName; KB = $(if ($kb) { 'KB' + $kb }); Size = $u.Size; Title = $u.Title
            Description = $u.Description; KBArticleIDs = @($u.KBArticleIDs); MsrcSeverity = $u.MsrcSeverity
            Categories = @($u.Categories); IsInstalled = [bool]$u.IsInstalled; IsHidden = [bool]$u.IsHidden
        }
    }
}
