# Stand-in for wevtutil.exe: "wevtutil epl <LogName> <TargetFile> [/r:<computer>] [/ow:true]"
# (export-log) copies a classic event log to a file. The logs are the event log stand-in's files,
# <state>/eventlogs/<Log>.json under $env:PEE_STANDIN_STATE (see the module
# Microsoft.PowerShell.Management.Windows); the exported file holds the log in that same form.
# Like the program, it writes its errors as text and sets $LASTEXITCODE (0 on success).

function wevtutil {
    $words = @($args | ForEach-Object { [string]$_ })
    $command = if ($words.Count) { $words[0] } else { '' }
    # Options are /name:value with the program's option names; any other word (a Linux path
    # starts with "/" too) is positional.
    $optionPattern = '^/(r|remote|ow|overwrite|lf|logfile|q|query|sq|structuredquery|u|username|p|password|a|authentication)(?::(.*))?$'
    $positional = @($words | Select-Object -Skip 1 | Where-Object { $_ -notmatch $optionPattern })
    $options = @{}
    foreach ($w in $words | Select-Object -Skip 1 | Where-Object { $_ -match $optionPattern }) {
        $null = $w -match $optionPattern
        $options[$Matches[1].ToLowerInvariant()] = $Matches[2]
    }
    $global:LASTEXITCODE = 1
    if ($command -notin 'epl', 'export-log') {
        "The command $command is not supported by this stand-in of wevtutil."
        return
    }
    $computer = [string]$options['r'] + [string]$options['remote']
    if ($computer -and @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -notcontains $computer) {
        'Failed to export log. The RPC server is unavailable.'
        return
    }
    if ($positional.Count -lt 2) { 'The parameter is incorrect.'; return }
    $logName, $target = $positional[0], $positional[1]
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path $root 'eventlogs'
    $source = if (Test-Path -LiteralPath $folder) {
        Get-ChildItem -LiteralPath $folder -Filter '*.json' -File | Where-Object { $_.BaseName -eq $logName } | Select-Object -First 1
    }
    if (-not $source) {
        "Failed to export log $logName. The specified channel could not be found."
        return
    }
    $overwrite = ($options['ow'] + $options['overwrite']) -match '^(true|1)$'
    if ((Test-Path -LiteralPath $target) -and -not $overwrite) {
        "Failed to export log $logName. The file exists."
        return
    }
    try {
        Copy-Item -LiteralPath $source.FullName -Destination $target -Force -ErrorAction Stop
    } catch {
        "Failed to export log $logName. " + $_.Exception.Message
        return
    }
    $global:LASTEXITCODE = 0
}
