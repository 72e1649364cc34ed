# Stand-in for printui.exe: "printui /y /n <printer>" makes the printer the default one and
# "printui /k /n <printer>" prints its test page (a job in its queue); /q (no messages) is taken.
# The printers are this computer's file of the PrintManagement stand-in,
# <state>/printing/localhost.json under $env:PEE_STANDIN_STATE (see that module). Like the
# program, it writes its errors as text and sets $LASTEXITCODE (0 on success).

function printui {
    $words = @($args | ForEach-Object { [string]$_ })
    $global:LASTEXITCODE = 1
    $name = $null
    for ($i = 0; $i -lt $words.Count; $i++) { if ($words[$i] -eq '/n' -and $i + 1 -lt $words.Count) { $name = $words[++$i] } }
    $action = @($words | Where-Object { $_ -in '/y', '/k' })
    if (-not $name -or $action.Count -ne 1 -or @($words | Where-Object { $_ -like '/*' -and $_ -notin '/y', '/k', '/n', '/q' }).Count) {
        'The arguments are invalid.'
        return
    }
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $path = Join-Path $root 'printing/localhost.json'
    $server = if (Test-Path -LiteralPath $path) { Get-Content -LiteralPath $path -Raw | ConvertFrom-Json -AsHashtable } else { [ordered]@{} }
    $printer = @($server.Printers) | Where-Object { $_ -and $_.Name -eq $name } | Select-Object -First 1
    if (-not $printer) {
        'Operation could not be completed (error 0x00000709). Double check the printer name and make sure that the printer is connected to the network.'
        return
    }
    if ($action[0] -eq '/y') {
        $server.DefaultPrinter = $printer.Name
    } else {
        $jobs = @($printer.Jobs | Where-Object { $_ })
        $text = "Windows Printer Test Page`nPrinter name: $($printer.Name)`nDriver name: $($printer.DriverName)`nPort name: $($printer.PortName)`n"
        $printer.Jobs = $jobs + [ordered]@{
            Id = 1 + [int](($jobs | ForEach-Object { [int]$_.Id } | Measure-Object -Maximum).Maximum); DocumentName = 'Test Page'; UserName = [Environment]::UserName
            JobStatus = 'Normal'; Size = [System.Text.Encoding]::UTF8.GetByteCount($text); TotalPages = 1; SubmittedTime = (Get-Date).ToString('s')
        }
    }
    ConvertTo-Json -InputObject $server -Depth 6 | Set-Content -LiteralPath $path
    $global:LASTEXITCODE = 0
}
