# Stand-in for reg.exe: "reg query", "reg export", "reg import" and "reg delete", with the options
# the catalogue scripts use. Like the program, it writes its results and errors as text and sets $LASTEXITCODE
# (0 on success, 1 on failure).
# State: one JSON file per hive in <state>/registry/<HIVE>.json under $env:PEE_STANDIN_STATE
# (default: pee-standin in the system temp folder), e.g. registry/HKEY_LOCAL_MACHINE.json:
#   { "SOFTWARE\\Contoso": { "Name": { "Type": "REG_SZ", "Data": "x" }, "": { "Type": "REG_SZ", "Data": "default" } },
#     "SOFTWARE\\Contoso\\Empty": { } }
# Each key maps its value names ("" is the default value) to the value's kind and data. The kinds
# are those of Microsoft.Win32.RegistryValueKind (as AMRegistry.cs sets them): REG_SZ and
# REG_EXPAND_SZ hold a string, REG_DWORD and REG_QWORD a number, REG_MULTI_SZ an array of strings,
# REG_BINARY and REG_NONE the bytes as hex text ("0A1B"). A key exists when it is listed or when
# a key below it is; key and value names are matched without regard to case.

$script:Hives = [ordered]@{
    HKLM = 'HKEY_LOCAL_MACHINE'; HKCU = 'HKEY_CURRENT_USER'; HKCR = 'HKEY_CLASSES_ROOT'; HKU = 'HKEY_USERS'; HKCC = 'HKEY_CURRENT_CONFIG'
}
$script:NotFound = 'ERROR: The system was unable to find the specified registry key or value.'

function Get-RegistryFolder {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path $root 'registry'
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

# "HKLM\Software\X" -> @{ Hive = 'HKEY_LOCAL_MACHINE'; Path = 'Software\X' }, or $null.
function Split-RegistryPath([string]$KeyName) {
    $parts = $KeyName.Trim().TrimEnd('\').Split('\', 2)
    $hive = $parts[0].ToUpperInvariant()
    if ($script:Hives.Contains($hive)) { $hive = $script:Hives[$hive] }
    if ($script:Hives.Values -notcontains $hive) { return $null }
    @{ Hive = $hive; Path = $(if ($parts.Count -gt 1) { $parts[1].Trim('\') } else { '' }) }
}

function Read-Hive([string]$Hive) {
    $map = [ordered]@{}
    $file = Join-Path (Get-RegistryFolder) ($Hive + '.json')
    if (Test-Path -LiteralPath $file) {
        $data = Get-Content -LiteralPath $file -Raw | ConvertFrom-Json -AsHashtable
        if ($data) {
            foreach ($key in $data.Keys) {
                $values = [ordered]@{}
                if ($data[$key]) { foreach ($name in $data[$key].Keys) { $values[$name] = $data[$key][$name] } }
                $map[$key] = $values
            }
        }
    }
    $map
}

function Save-Hive([string]$Hive, $Map) {
    $file = Join-Path (Get-RegistryFolder) ($Hive + '.json')
    ConvertTo-Json -InputObject $Map -Depth 6 | Set-Content -LiteralPath $file
}

# Every key at or below $Path (given or implied), each in its stored spelling, parents first.
function Get-KeysBelow($Map, [string]$Path) {
    $found = [ordered]@{}
    foreach ($key in @($Map.Keys)) {
        if ($Path -ne '' -and $key -ne $Path -and -not $key.StartsWith($Path + '\', [StringComparison]::OrdinalIgnoreCase)) { continue }
        $segments = $key.Split('\')
        $start = if ($Path -eq '') { 1 } else { $Path.Split('\').Count }
        for ($i = $start; $i -le $segments.Count; $i++) {
            $k = $segments[0..($i - 1)] -join '\'
            if (-not $found.Contains($k)) { $found[$k] = $true }
        }
    }
    $found.Keys | Sort-Object
}

function Test-Key($Map, [string]$Path) {
    if ($Path -eq '') { return $true }
    foreach ($key in $Map.Keys) {
        if ($key -eq $Path -or $key.StartsWith($Path + '\', [StringComparison]::OrdinalIgnoreCase)) { return $true }
    }
    $false
}

function Get-KeyValues($Map, [string]$Path) {
    if ($Map.Contains($Path)) { $Map[$Path] } else { [ordered]@{} }
}

function Format-QueryData($Value) {
    switch ($Value.Type) {
        { $_ -in 'REG_DWORD', 'REG_QWORD' } { '0x{0:x}' -f [long]$Value.Data; break }
        'REG_MULTI_SZ' { @($Value.Data) -join '\0'; break }
        default { [string]$Value.Data }
    }
}

function Format-QueryValue([string]$Name, $Value) {
    $shown = if ($Name -eq '') { '(Default)' } else { $Name }
    '    {0}    {1}    {2}' -f $shown, $Value.Type, (Format-QueryData $Value)
}

function Invoke-RegQuery([string[]]$Words) {
    $key = Split-RegistryPath $Words[0]
    if (-not $key) { 'ERROR: Invalid key name.'; return 1 }
    $map = Read-Hive $key.Hive
    if (-not (Test-Key $map $key.Path)) { $script:NotFound; return 1 }
    $valueName = $null; $recurse = $false; $find = $null; $keysOnly = $false
    for ($i = 1; $i -lt $Words.Count; $i++) {
        switch ($Words[$i].ToLowerInvariant()) {
            '/v' { $valueName = $Words[++$i] }
            '/s' { $recurse = $true }
            '/f' { $find = $Words[++$i] }
            '/k' { $keysOnly = $true }
            default { "ERROR: Invalid syntax. The option $($Words[$i]) is not supported by this stand-in of reg."; return 1 }
        }
    }
    $full = { param($p) if ($p -eq '') { $key.Hive } else { $key.Hive + '\' + $p } }
    $keys = if ($recurse) { @(Get-KeysBelow $map $key.Path) } else { @($key.Path) }
    if ($null -ne $find) {
        $count = 0
        foreach ($k in $keys) {
            if ($k -eq $key.Path) { continue }
            $leaf = $k.Split('\')[-1]
            $keyMatches = $leaf -like "*$find*"
            $values = @(if (-not $keysOnly) {
                $v = Get-KeyValues $map $k
                foreach ($n in $v.Keys) { if ($n -like "*$find*" -or (Format-QueryData $v[$n]) -like "*$find*") { Format-QueryValue $n $v[$n] } }
            })
            if ($keyMatches -or $values.Count) {
                & $full $k
                $values
                $count += [int]$keyMatches + $values.Count
            }
        }
        ''
        "End of search: $count match(es) found."
        return $(if ($count -gt 0) { 0 } else { 1 })
    }
    $printed = 0
    foreach ($k in $keys) {
        $values = Get-KeyValues $map $k
        $names = if ($null -ne $valueName) { @($values.Keys | Where-Object { $_ -eq $valueName }) } else { @($values.Keys) }
        if ($null -ne $valueName -and $names.Count -eq 0) { continue }
        ''
        & $full $k
        foreach ($n in $names) { Format-QueryValue $n $values[$n]; $printed++ }
    }
    if ($null -ne $valueName -and $printed -eq 0) { $script:NotFound; return 1 }
    if (-not $recurse -and $null -eq $valueName) {
        ''
        $depth = if ($key.Path -eq '') { 1 } else { $key.Path.Split('\').Count + 1 }
        Get-KeysBelow $map $key.Path | Where-Object { $_.Split('\').Count -eq $depth } | ForEach-Object { & $full $_ }
    }
    ''
    0
}

function ConvertTo-HexList([byte[]]$Bytes) {
    ($Bytes | ForEach-Object { $_.ToString('x2') }) -join ','
}

function Format-RegFileValue([string]$Name, $Value) {
    $left = if ($Name -eq '') { '@' } else { '"' + $Name.Replace('\', '\\').Replace('"', '\"') + '"' }
    $right = switch ($Value.Type) {
        'REG_SZ' { '"' + ([string]$Value.Data).Replace('\', '\\').Replace('"', '\"') + '"'; break }
        'REG_DWORD' { 'dword:{0:x8}' -f [uint32][long]$Value.Data; break }
        'REG_QWORD' { 'hex(b):' + (ConvertTo-HexList ([BitConverter]::GetBytes([long]$Value.Data))); break }
        'REG_EXPAND_SZ' { 'hex(2):' + (ConvertTo-HexList ([System.Text.Encoding]::Unicode.GetBytes([string]$Value.Data + "`0"))); break }
        'REG_MULTI_SZ' { 'hex(7):' + (ConvertTo-HexList ([System.Text.Encoding]::Unicode.GetBytes((@($Value.Data | ForEach-Object { [string]$_ + "`0" }) -join '') + "`0"))); break }
        'REG_NONE' { 'hex(0):' + (ConvertTo-HexList ([Convert]::FromHexString([string]$Value.Data))); break }
        default { 'hex:' + (ConvertTo-HexList ([Convert]::FromHexString([string]$Value.Data))) }
    }
    $left + '=' + $right
}

function Invoke-RegExport([string[]]$Words) {
    if ($Words.Count -lt 2) { 'ERROR: Invalid syntax.'; return 1 }
    $key = Split-RegistryPath $Words[0]
    if (-not $key) { 'ERROR: Invalid key name.'; return 1 }
    $target = $Words[1]
    $overwrite = @($Words | Select-Object -Skip 2) -contains '/y'
    $map = Read-Hive $key.Hive
    if (-not (Test-Key $map $key.Path)) { $script:NotFound; return 1 }
    if ((Test-Path -LiteralPath $target) -and -not $overwrite) { "ERROR: The file $target already exists; give /y to overwrite it."; return 1 }
    $lines = [System.Collections.Generic.List[string]]::new()
    $lines.Add('Windows Registry Editor Version 5.00')
    $keys = @(Get-KeysBelow $map $key.Path)
    if ($key.Path -ne '' -and $keys -notcontains $key.Path) { $keys = @($key.Path) + $keys }
    foreach ($k in $keys) {
        $lines.Add('')
        $lines.Add('[' + $(if ($k -eq '') { $key.Hive } else { $key.Hive + '\' + $k }) + ']')
        $values = Get-KeyValues $map $k
        foreach ($n in $values.Keys) { $lines.Add((Format-RegFileValue $n $values[$n])) }
    }
    $lines.Add('')
    try {
        [System.IO.File]::WriteAllText($target, ($lines -join "`r`n") + "`r`n", [System.Text.Encoding]::Unicode)
    } catch {
        'ERROR: ' + $_.Exception.Message
        return 1
    }
    'The operation completed successfully.'
    0
}

# Parses one "name"=data line of a .reg file into @{ Name; Value } (Value $null deletes).
function ConvertFrom-RegFileLine([string]$Line) {
    if ($Line -match '^@=(.*)$') { $name = ''; $data = $Matches[1] }
    elseif ($Line -match '^"((?:[^"\\]|\\.)*)"=(.*)$') { $name = $Matches[1] -replace '\\(.)', '$1'; $data = $Matches[2] }
    else { throw "Bad line: $Line" }
    $bytes = { param($hex) [byte[]]@($hex -split ',' | Where-Object { $_.Trim() } | ForEach-Object { [Convert]::ToByte($_.Trim(), 16) }) }
    $value = switch -Regex ($data) {
        '^-$' { $null; break }
        '^"(.*)"$' { [ordered]@{ Type = 'REG_SZ'; Data = $Matches[1] -replace '\\(.)', '$1' }; break }
        '^dword:([0-9a-fA-F]{1,8})$' { [ordered]@{ Type = 'REG_DWORD'; Data = [long][Convert]::ToUInt32($Matches[1], 16) }; break }
        '^hex\(b\):(.*)$' { [ordered]@{ Type = 'REG_QWORD'; Data = [BitConverter]::ToInt64((& $bytes $Matches[1]), 0) }; break }
        '^hex\(2\):(.*)$' { [ordered]@{ Type = 'REG_EXPAND_SZ'; Data = [System.Text.Encoding]::Unicode.GetString((& $bytes $Matches[1])).TrimEnd("`0") }; break }
        '^hex\(7\):(.*)$' { [ordered]@{ Type = 'REG_MULTI_SZ'; Data = @([System.Text.Encoding]::Unicode.GetString((& $bytes $Matches[1])).TrimEnd("`0").Split("`0")) }; break }
        '^hex\(0\):(.*)$' { [ordered]@{ Type = 'REG_NONE'; Data = [Convert]::ToHexString((& $bytes $Matches[1])) }; break }
        '^hex:(.*)$' { [ordered]@{ Type = 'REG_BINARY'; Data = [Convert]::ToHexString((& $bytes $Matches[1])) }; break }
        default { throw "Bad data: $data" }
    }
    @{ Name = $name; Value = $value }
}

function Invoke-RegImport([string[]]$Words) {
    $file = $Words[0]
    if (-not $file -or -not (Test-Path -LiteralPath $file -PathType Leaf)) {
        'ERROR: Error opening the file. There may be a disk or file system error.'
        return 1
    }
    $text = [System.IO.File]::ReadAllText($file)
    $lines = [System.Collections.Generic.List[string]]::new()
    foreach ($raw in $text -split "`r?`n") {
        $line = $raw.Trim()
        if ($lines.Count -and $lines[$lines.Count - 1].EndsWith('\') -and $lines[$lines.Count - 1] -notmatch '^\[') {
            $lines[$lines.Count - 1] = $lines[$lines.Count - 1].TrimEnd('\') + $line
        } else {
            $lines.Add($line)
        }
    }
    if ($lines.Count -eq 0 -or $lines[0] -notin 'Windows Registry Editor Version 5.00', 'REGEDIT4') {
        'ERROR: The specified file is not a registry script.'
        return 1
    }
    $hives = @{}
    $current = $null
    try {
        foreach ($line in $lines | Select-Object -Skip 1) {
            if ($line -eq '' -or $line.StartsWith(';')) { continue }
            if ($line -match '^\[(-?)(.+)\]$') {
                $key = Split-RegistryPath $Matches[2]
                if (-not $key) { throw "Bad key: $line" }
                if (-not $hives.ContainsKey($key.Hive)) { $hives[$key.Hive] = Read-Hive $key.Hive }
                $map = $hives[$key.Hive]
                if ($Matches[1] -eq '-') {
                    foreach ($k in @($map.Keys)) {
                        if ($k -eq $key.Path -or $k.StartsWith($key.Path + '\', [StringComparison]::OrdinalIgnoreCase)) { $map.Remove($k) }
                    }
                    $current = $null
                } else {
                    $stored = @($map.Keys | Where-Object { $_ -eq $key.Path })
                    $path = if ($stored.Count) { $stored[0] } else { $key.Path }
                    if (-not $map.Contains($path)) { $map[$path] = [ordered]@{} }
                    $current = $map[$path]
                }
                continue
            }
            if ($null -eq $current) { continue }
            $entry = ConvertFrom-RegFileLine $line
            $existing = @($current.Keys | Where-Object { $_ -eq $entry.Name })
            foreach ($e in $existing) { $current.Remove($e) }
            if ($null -ne $entry.Value) { $current[$entry.Name] = $entry.Value }
        }
    } catch {
        'ERROR: Error accessing the registry.'
        return 1
    }
    foreach ($hive in $hives.Keys) { Save-Hive $hive $hives[$hive] }
    'The operation completed successfully.'
    0
}

# reg delete <key> /f: deletes the key with its values and every key below it.
function Invoke-RegDelete([string[]]$Words) {
    $key = Split-RegistryPath $Words[0]
    if (-not $key -or $key.Path -eq '') { 'ERROR: Invalid key name.'; return 1 }
    foreach ($w in $Words | Select-Object -Skip 1) {
        if ($w -ne '/f') { "ERROR: Invalid syntax. The option $w is not supported by this stand-in of reg."; return 1 }
    }
    $map = Read-Hive $key.Hive
    if (-not (Test-Key $map $key.Path)) { $script:NotFound; return 1 }
    foreach ($k in @($map.Keys)) {
        if ($k -eq $key.Path -or $k.StartsWith($key.Path + '\', [StringComparison]::OrdinalIgnoreCase)) { $map.Remove($k) }
    }
    Save-Hive $key.Hive $map
    'The operation completed successfully.'
    0
}

function reg {
    $words = @($args | ForEach-Object { [string]$_ })
    $command = if ($words.Count) { $words[0].ToLowerInvariant() } else { '' }
    $rest = @($words | Select-Object -Skip 1)
    $output = @(switch ($command) {
        'query' { Invoke-RegQuery $rest; break }
        'export' { Invoke-RegExport $rest; break }
        'import' { Invoke-RegImport $rest; break }
        'delete' { Invoke-RegDelete $rest; break }
        default { "ERROR: The operation $command is not supported by this stand-in of reg."; 1 }
    })
    $global:LASTEXITCODE = $output[-1]
    $output | Select-Object -SkipLast 1
}
