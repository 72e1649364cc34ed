# The Win32 classes of the CimCmdlets stand-in, read off this Linux machine. A property Linux does
# not show stays empty ($null). Sources:
#   Win32_BaseBoard, Win32_BIOS, Win32_SystemEnclosure, Win32_ComputerSystem: /sys/class/dmi/id
#     (one instance each, as every computer has one), SMBIOS version from /sys/firmware/dmi/tables
#   Win32_ComputerSystem: also the host name, DNS domain, /proc/meminfo and /proc/cpuinfo
#   Win32_Processor: /proc/cpuinfo (one per physical id), caches and clock under /sys/devices/system/cpu
#   Win32_PhysicalMemory: /proc/meminfo (the memory Linux reports, as one device)
#   Win32_LogicalDisk: the mounted file systems (.NET DriveInfo) that hold files
#   Win32_Battery: /sys/class/power_supply/* of type Battery
#   Win32_DesktopMonitor: connected outputs under /sys/class/drm (EDID and modes)
#   Win32_PnPEntity: the USB devices under /sys/bus/usb/devices

function Read-SysFile([string]$Path) {
    try { if (Test-Path -LiteralPath $Path -PathType Leaf) { $text = [System.IO.File]::ReadAllText($Path).Trim(); if ($text) { return $text } } } catch { }
    $null
}

function Read-Dmi([string]$Name) { Read-SysFile "/sys/class/dmi/id/$Name" }

function Get-MemInfoBytes([string]$Name) {
    $line = Get-Content -LiteralPath '/proc/meminfo' | Where-Object { $_ -match "^$Name\s*:\s*(\d+)" } | Select-Object -First 1
    if ($line -and $line -match ':\s*(\d+)') { [uint64]$Matches[1] * 1024 }
}

# One hashtable per processor entry of /proc/cpuinfo.
function Read-CpuInfo {
    $entry = @{}
    foreach ($line in (Get-Content -LiteralPath '/proc/cpuinfo') + '') {
        if ($line.Trim() -eq '') { if ($entry.Count) { $entry; $entry = @{} }; continue }
        $parts = $line.Split(':', 2)
        if ($parts.Count -eq 2) { $entry[$parts[0].Trim()] = $parts[1].Trim() }
    }
}

function Get-Win32_BaseBoard {
    [PSCustomObject]@{
        Manufacturer = Read-Dmi 'board_vendor'; Product = Read-Dmi 'board_name'; SerialNumber = Read-Dmi 'board_serial'
        Version = Read-Dmi 'board_version'; Name = $null; Status = $null
    }
}

function Get-Win32_BIOS {
    $major = $null; $minor = $null
    $entry = '/sys/firmware/dmi/tables/smbios_entry_point'
    try {
        $bytes = [System.IO.File]::ReadAllBytes($entry)
        $anchor = [System.Text.Encoding]::ASCII.GetString($bytes, 0, 5)
        if ($anchor -eq '_SM3_') { $major = $bytes[7]; $minor = $bytes[8] } elseif ($anchor.StartsWith('_SM_')) { $major = $bytes[6]; $minor = $bytes[7] }
    } catch { }
    $date = Read-Dmi 'bios_date'
    $parsed = [datetime]::MinValue
    [PSCustomObject]@{
        SMBIOSBIOSVersion = Read-Dmi 'bios_version'; SMBIOSMajorVersion = $major; SMBIOSMinorVersion = $minor
        Manufacturer = Read-Dmi 'bios_vendor'; SerialNumber = Read-Dmi 'product_serial'
        ReleaseDate = $(if ($date -and [datetime]::TryParseExact($date, 'MM/dd/yyyy', [cultureinfo]::InvariantCulture, 'None', [ref]$parsed)) { $parsed } else { $date })
        Name = $null; Version = $null; Description = $null; Status = $null; BuildNumber = $null; CurrentLanguage = $null
    }
}

function Get-Win32_SystemEnclosure {
    [PSCustomObject]@{
        Manufacturer = Read-Dmi 'chassis_vendor'; SerialNumber = Read-Dmi 'chassis_serial'; SMBIOSAssetTag = Read-Dmi 'chassis_asset_tag'
        Model = $null; LockPresent = $null; HeatGeneration = $null; PoweredOn = $null; Tag = $null; SecurityStatus = $null
    }
}

function Get-Win32_ComputerSystem {
    $cpus = @(Read-CpuInfo)
    $arch = [System.Runtime.InteropServices.RuntimeInformation]::OSArchitecture
    $domain = [System.Net.NetworkInformation.IPGlobalProperties]::GetIPGlobalProperties().DomainName
    [PSCustomObject]@{
        Name = [Environment]::MachineName; Domain = $(if ($domain) { $domain } else { $null })
        Manufacturer = Read-Dmi 'sys_vendor'; Model = Read-Dmi 'product_name'
        TotalPhysicalMemory = Get-MemInfoBytes 'MemTotal'
        NumberOfProcessors = [uint32]@($cpus | ForEach-Object { $_['physical id'] } | Sort-Object -Unique).Count
        SystemType = switch ($arch) { 'X64' { 'x64-based PC' } 'X86' { 'X86-based PC' } 'Arm64' { 'ARM64-based PC' } default { $null } }
        PrimaryOwnerName = $null; Description = $null; Status = $null
    }
}

function Get-Win32_Processor {
    foreach ($package in Read-CpuInfo | Group-Object { [string]$_['physical id'] }) {
        $first = $package.Group[0]
        $caches = @{}
        foreach ($cpu in $package.Group) {
            foreach ($index in Get-ChildItem -Path "/sys/devices/system/cpu/cpu$($cpu['processor'])/cache" -Directory -Filter 'index*' -ErrorAction SilentlyContinue) {
                $level = Read-SysFile "$($index.FullName)/level"; $size = Read-SysFile "$($index.FullName)/size"
                if ($size -match '^(\d+)K$') { $caches["$level|$(Read-SysFile "$($index.FullName)/shared_cpu_list")|$(Read-SysFile "$($index.FullName)/type")"] = [uint32]$Matches[1] }
            }
        }
        $cacheSize = { param($level) $keys = @($caches.Keys | Where-Object { $_.StartsWith("$level|") }); if ($keys.Count) { [uint32]($keys | ForEach-Object { $caches[$_] } | Measure-Object -Sum).Sum } }
        $maxFreq = Read-SysFile "/sys/devices/system/cpu/cpu$($first['processor'])/cpufreq/cpuinfo_max_freq"
        $prefix = switch ($first['vendor_id']) { 'GenuineIntel' { 'Intel64' } 'AuthenticAMD' { 'AMD64' } default { $null } }
        [PSCustomObject]@{
            DeviceID = 'CPU' + $(if ($package.Name) { $package.Name } else { '0' })
            Name = $first['model name']; Manufacturer = $first['vendor_id']
            Description = $(if ($prefix -and $first['cpu family']) { '{0} Family {1} Model {2} Stepping {3}' -f $prefix, $first['cpu family'], $first['model'], $first['stepping'] })
            CurrentClockSpeed = $(if ($first['cpu MHz']) { [uint32][double]$first['cpu MHz'] })
            MaxClockSpeed = $(if ($maxFreq) { [uint32]([long]$maxFreq / 1000) })
            L2CacheSize = & $cacheSize 2; L3CacheSize = & $cacheSize 3
            NumberOfCores = $(if ($first['cpu cores']) { [uint32]$first['cpu cores'] })
            NumberOfLogicalProcessors = [uint32]$package.Count
            Family = $null; SocketDesignation = $null; UpgradeMethod = $null; Status = $null
        }
    }
}

function Get-Win32_PhysicalMemory {
    $total = Get-MemInfoBytes 'MemTotal'
    if ($total) {
        [PSCustomObject]@{ Capacity = $total; Description = $null; BankLabel = $null; FormFactor = $null; TypeDetail = $null; Status = $null; DataWidth = $null }
    }
}

function Get-Win32_LogicalDisk {
    $types = @{ NoRootDirectory = 1; Removable = 2; Fixed = 3; Network = 4; CDRom = 5; Ram = 6 }
    $names = @{ 2 = 'Removable Disk'; 3 = 'Local Fixed Disk'; 4 = 'Network Connection'; 5 = 'CD-ROM Disc' }
    $sources = @{}
    foreach ($line in Get-Content -LiteralPath '/proc/mounts' -ErrorAction SilentlyContinue) { $f = $line.Split(' '); if ($f.Count -gt 1) { $sources[$f[1]] = $f[0] } }
    $seen = @{}
    foreach ($drive in [System.IO.DriveInfo]::GetDrives()) {
        if ($seen.ContainsKey($drive.Name) -or @('Removable', 'Fixed', 'Network', 'CDRom') -notcontains [string]$drive.DriveType) { continue }
        $seen[$drive.Name] = $true
        $type = $types[[string]$drive.DriveType]
        $ready = $false
        try { $ready = $drive.IsReady } catch { }
        [PSCustomObject]@{
            DeviceID = $drive.Name; DriveType = [uint32]$type; Description = $names[$type]
            ProviderName = $(if ($type -eq 4) { $sources[$drive.Name] })
            FileSystem = $(if ($ready) { $drive.DriveFormat }); VolumeName = $(if ($ready) { $drive.VolumeLabel })
            Size = $(if ($ready) { [uint64]$drive.TotalSize }); FreeSpace = $(if ($ready) { [uint64]$drive.AvailableFreeSpace })
            Status = $null; LastErrorCode = $null
        }
    }
}

function Get-Win32_Battery {
    foreach ($supply in Get-ChildItem -Path '/sys/class/power_supply' -ErrorAction SilentlyContinue) {
        $path = $supply.FullName
        if ((Read-SysFile "$path/type") -ne 'Battery') { continue }
        $status = Read-SysFile "$path/status"
        $energy = Read-SysFile "$path/energy_now"; $power = Read-SysFile "$path/power_now"
        [PSCustomObject]@{
            Name = Read-SysFile "$path/model_name"
            EstimatedChargeRemaining = $(if ($c = Read-SysFile "$path/capacity") { [uint16]$c })
            EstimatedRunTime = $(if ($status -eq 'Discharging' -and $energy -and [long]$power -gt 0) { [uint32]([long]$energy * 60 / [long]$power) })
            BatteryStatus = switch ($status) { 'Discharging' { [uint16]1 } 'Full' { [uint16]3 } 'Charging' { [uint16]6 } 'Not charging' { [uint16]2 } default { $null } }
            Caption = $null; Description = $null; Status = $null
        }
    }
}

function Get-Win32_DesktopMonitor {
    foreach ($output in Get-ChildItem -Path '/sys/class/drm' -Filter 'card*-*' -ErrorAction SilentlyContinue) {
        if ((Read-SysFile "$($output.FullName)/status") -ne 'connected') { continue }
        $manufacturer = $null; $model = $null
        try {
            $edid = [System.IO.File]::ReadAllBytes("$($output.FullName)/edid")
            if ($edid.Length -ge 128) {
                $id = ([int]$edid[8] -shl 8) -bor $edid[9]
                $manufacturer = -join @(10, 5, 0 | ForEach-Object { [char](64 + (($id -shr $_) -band 31)) })
                foreach ($at in 54, 72, 90, 108) {
                    if ($edid[$at] -eq 0 -and $edid[$at + 1] -eq 0 -and $edid[$at + 3] -eq 0xFC) {
                        $model = [System.Text.Encoding]::ASCII.GetString($edid, $at + 5, 13).Split("`n")[0].Trim()
                    }
                }
            }
        } catch { }
        $mode = @(Get-Content -LiteralPath "$($output.FullName)/modes" -ErrorAction SilentlyContinue)[0]
        [PSCustomObject]@{
            MonitorManufacturer = $manufacturer; MonitorType = $model
            ScreenWidth = $(if ($mode -match '^(\d+)x(\d+)') { [uint32]$Matches[1] }); ScreenHeight = $(if ($mode -match '^(\d+)x(\d+)') { [uint32]$Matches[2] })
            PixelsPerXLogicalInch = $null; PixelsPerYLogicalInch = $null; Status = $null
        }
    }
}

function Get-Win32_PnPEntity {
    foreach ($device in Get-ChildItem -Path '/sys/bus/usb/devices' -ErrorAction SilentlyContinue) {
        $path = $device.FullName
        $vendor = Read-SysFile "$path/idVendor"
        if (-not $vendor) { continue }
        $serial = Read-SysFile "$path/serial"
        $driver = Get-Item -LiteralPath "$path/driver" -ErrorAction SilentlyContinue
        $id = 'USB\VID_{0}&PID_{1}\{2}' -f $vendor.ToUpperInvariant(), ([string](Read-SysFile "$path/idProduct")).ToUpperInvariant(), $(if ($serial) { $serial } else { $device.Name })
        [PSCustomObject]@{
            Name = Read-SysFile "$path/product"; Description = Read-SysFile "$path/product"; Manufacturer = Read-SysFile "$path/manufacturer"
            DeviceID = $id; PNPDeviceID = $id
            Service = $(if ($driver -and $driver.LinkTarget) { Split-Path -Leaf $driver.LinkTarget }); Status = $null
        }
    }
}
