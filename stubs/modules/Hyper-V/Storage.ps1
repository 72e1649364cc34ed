# Stand-in for the Hyper-V virtual hard disk cmdlets: New-, Get-, Set-, Resize-, Optimize-, Merge-,
# Convert-, Test-, Mount- and Dismount-VHD, over disk files of this machine.
# A virtual hard disk is a real file: its first line is its header (JSON: VhdFormat VHD|VHDX, VhdType
# Fixed|Dynamic|Differencing, Size, BlockSize, LogicalSectorSize, PhysicalSectorSize, DiskIdentifier,
# ParentPath and ParentIdentifier of a differencing disk, UsedBytes: the data written to it); the
# rest of the file is its data area (zeros, kept sparse): the whole Size for a fixed disk, the blocks
# allocated so far for the others. A dynamic disk that shrinks keeps its blocks until Optimize-VHD
# compacts it; the part of its data area not in use is its FragmentationPercentage.
# Disks mounted on the host are listed in host.json (MountedDisks: { Path, DiskNumber, ReadOnly,
# NoDriveLetter }); they are numbered after this machine's own disks (/sys/block).

# This machine's disks: Number (in name order), Name, Size.
function Get-HVHostDisks {
    $n = 0
    foreach ($d in Get-ChildItem -Path '/sys/block' -ErrorAction SilentlyContinue | Where-Object { Test-Path (Join-Path $_.FullName 'device') } | Sort-Object Name) {
        [PSCustomObject]@{ Number = $n++; Name = $d.Name; Size = [long](Get-Content (Join-Path $d.FullName 'size')) * 512 }
    }
}

function Resolve-HVDiskPath([string]$Path) { [System.IO.Path]::GetFullPath($Path, (Get-Location -PSProvider FileSystem).Path) }

# The disk record of the file Path (with Path and Allocated, the length of its data area).
function Read-HVDisk([string]$Path) {
    $Path = Resolve-HVDiskPath $Path
    if (-not (Test-Path -LiteralPath $Path -PathType Leaf)) { throw "The system cannot find the file specified: '$Path'." }
    $reader = [System.IO.StreamReader]::new($Path)
    try { $line = $reader.ReadLine() } finally { $reader.Dispose() }
    $disk = try { $line | ConvertFrom-Json -ErrorAction Stop } catch { $null }
    if (-not $disk -or $disk.VhdFormat -notin 'VHD', 'VHDX') { throw "The file '$Path' is not a virtual hard disk file." }
    $length = (Get-Item -LiteralPath $Path).Length
    $disk | Add-Member -NotePropertyName Path -NotePropertyValue $Path -Force
    $disk | Add-Member -NotePropertyName Allocated -NotePropertyValue ($length - [System.Text.Encoding]::UTF8.GetByteCount($line) - 1) -Force
    $disk
}

# Writes the disk's header and a data area of Allocated bytes (the whole Size for a fixed disk).
function Write-HVDisk($Disk, [long]$Allocated) {
    if ($Disk.VhdType -eq 'Fixed') { $Allocated = $Disk.Size }
    $header = $Disk | Select-Object -Property * -ExcludeProperty Path, Allocated | ConvertTo-Json -Compress
    $folder = Split-Path $Disk.Path -Parent
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $stream = [System.IO.File]::Create($Disk.Path)
    try {
        $bytes = [System.Text.Encoding]::UTF8.GetBytes($header + "`n")
        $stream.Write($bytes, 0, $bytes.Length)
        $stream.SetLength($bytes.Length + $Allocated)
    } finally { $stream.Dispose() }
}

function Get-HVDiskFormat([string]$Path) {
    switch ([System.IO.Path]::GetExtension($Path).ToLower()) {
        '.vhd' { 'VHD' } { $_ -in '.vhdx', '.avhdx' } { 'VHDX' }
        default { throw "The format of the virtual hard disk file '$Path' is not known: use the extension .vhd or .vhdx." }
    }
}

function Get-HVDefaultBlockSize([string]$Format, [string]$Type) {
    if ($Type -eq 'Fixed') { 0 } elseif ($Format -eq 'VHDX' -and $Type -eq 'Dynamic') { 32MB } else { 2MB }
}

# Makes the disk file Path and returns its record. A differencing disk takes its size and logical
# sector size from its parent.
function New-HVDisk([string]$Path, [long]$SizeBytes, [string]$Type, [string]$ParentPath, [long]$BlockSizeBytes,
        [long]$LogicalSectorSizeBytes, [long]$PhysicalSectorSizeBytes, [long]$UsedBytes) {
    $Path = Resolve-HVDiskPath $Path
    if (Test-Path -LiteralPath $Path) { throw "Failed to create the virtual hard disk '$Path': the file exists." }
    $format = Get-HVDiskFormat $Path
    $parent = $null
    if ($Type -eq 'Differencing') {
        $parent = Read-HVDisk $ParentPath
        if ($parent.VhdFormat -ne $format) { throw "The differencing disk '$Path' must have the format of its parent ($($parent.VhdFormat))." }
        if (-not $SizeBytes -or $format -eq 'VHD') { $SizeBytes = $parent.Size }
        $LogicalSectorSizeBytes = $parent.LogicalSectorSize
    }
    if (-not $LogicalSectorSizeBytes) { $LogicalSectorSizeBytes = 512 }
    if (-not $PhysicalSectorSizeBytes) { $PhysicalSectorSizeBytes = if ($format -eq 'VHDX') { 4096 } else { 512 } }
    foreach ($s in $LogicalSectorSizeBytes, $PhysicalSectorSizeBytes) { if ($s -notin 512, 4096) { throw "The sector size $s is not valid: use 512 or 4096." } }
    if ($format -eq 'VHD' -and $LogicalSectorSizeBytes -ne 512) { throw "A VHD disk has a logical sector size of 512 bytes." }
    $max = if ($format -eq 'VHD') { 2040GB } else { 64TB }
    if ($SizeBytes -lt 3MB -or $SizeBytes -gt $max) { throw "The size of a $format disk must lie between 3 MB and $($max / 1GB) GB." }
    if ($SizeBytes % $LogicalSectorSizeBytes) { throw "The size $SizeBytes is not a multiple of the logical sector size ($LogicalSectorSizeBytes)." }
    $disk = [PSCustomObject][ordered]@{ VhdFormat = $format; VhdType = $Type; Size = $SizeBytes
        BlockSize = if ($BlockSizeBytes -and $Type -ne 'Fixed') { $BlockSizeBytes } else { Get-HVDefaultBlockSize $format $Type }
        LogicalSectorSize = $LogicalSectorSizeBytes; PhysicalSectorSize = $PhysicalSectorSizeBytes
        DiskIdentifier = [guid]::NewGuid().ToString().ToUpper(); ParentPath = [string]$parent.Path; ParentIdentifier = [string]$parent.DiskIdentifier
        UsedBytes = [Math]::Min($UsedBytes, $SizeBytes); Path = $Path }
    Write-HVDisk $disk $disk.UsedBytes
    $disk
}

# The host's record of the mounted disk Path, if it is mounted.
function Get-HVMount([string]$Path) { @((Get-HVHost).MountedDisks) | Where-Object { $_ -and $_.Path -eq $Path } }

# The VM that has the disk Path, if one has.
function Get-HVDiskOwner([string]$Path) { Get-HVVMs | Where-Object { $_.HardDrives.Path -contains $Path } | Select-Object -First 1 }

function Assert-HVDiskFree($Disk) {
    if (Get-HVMount $Disk.Path) { throw "The virtual hard disk '$($Disk.Path)' is in use: it is mounted on the host." }
    $vm = Get-HVDiskOwner $Disk.Path
    if ($vm -and $vm.State -ne 'Off') { throw "The virtual hard disk '$($Disk.Path)' is in use by the virtual machine '$($vm.Name)'." }
}

function ConvertTo-HVDiskObject($Disk) {
    $mount = Get-HVMount $Disk.Path
    $vm = Get-HVDiskOwner $Disk.Path
    New-HVObject 'VirtualHardDisk' ([ordered]@{ ComputerName = [Environment]::MachineName; Path = $Disk.Path; VhdFormat = $Disk.VhdFormat
        VhdType = $Disk.VhdType; FileSize = (Get-Item -LiteralPath $Disk.Path).Length; Size = [long]$Disk.Size
        MinimumSize = if ($Disk.VhdFormat -eq 'VHDX') { [long][Math]::Max([long]3MB, [long][Math]::Ceiling($Disk.UsedBytes / 1MB) * 1MB) } else { $null }
        LogicalSectorSize = [long]$Disk.LogicalSectorSize; PhysicalSectorSize = [long]$Disk.PhysicalSectorSize; BlockSize = [long]$Disk.BlockSize
        ParentPath = $Disk.ParentPath; DiskIdentifier = $Disk.DiskIdentifier
        FragmentationPercentage = if ($Disk.VhdType -eq 'Fixed') { $null } elseif ($Disk.Allocated -gt 0) { [int](100 * ($Disk.Allocated - $Disk.UsedBytes) / $Disk.Allocated) } else { 0 }
        Alignment = 1; Attached = [bool]$mount -or ($vm -and $vm.State -ne 'Off'); DiskNumber = $mount.DiskNumber
    }) 'Path', 'VhdType', 'Size'
}

function New-VHD {
    [CmdletBinding(DefaultParameterSetName = 'Dynamic')]
    param(
        [Parameter(Mandatory = $true, Position = 0)][string]$Path, [Parameter(Position = 1)][uint64]$SizeBytes,
        [Parameter(ParameterSetName = 'Fixed')][switch]$Fixed, [Parameter(ParameterSetName = 'Dynamic')][switch]$Dynamic,
        [Parameter(ParameterSetName = 'Differencing')][switch]$Differencing, [Parameter(ParameterSetName = 'Differencing', Mandatory = $true)][string]$ParentPath,
        [uint32]$BlockSizeBytes, [ValidateSet(512, 4096)][uint32]$LogicalSectorSizeBytes, [ValidateSet(512, 4096)][uint32]$PhysicalSectorSizeBytes,
        [uint32]$SourceDisk
    )
    $used = 0
    if ($PSBoundParameters.ContainsKey('SourceDisk')) {
        $source = Get-HVHostDisks | Where-Object { $_.Number -eq $SourceDisk }
        if (-not $source) { throw "Hyper-V was unable to find the disk number $SourceDisk on this computer." }
        if (-not $SizeBytes) { $SizeBytes = $source.Size }
        $used = $source.Size
    }
    if ($PSCmdlet.ParameterSetName -ne 'Differencing' -and -not $SizeBytes) { throw "Specify SizeBytes (or SourceDisk) for a new $($PSCmdlet.ParameterSetName.ToLower()) disk." }
    $disk = New-HVDisk $Path $SizeBytes $PSCmdlet.ParameterSetName $ParentPath $BlockSizeBytes $LogicalSectorSizeBytes $PhysicalSectorSizeBytes $used
    ConvertTo-HVDiskObject (Read-HVDisk $disk.Path)
}

function Get-VHD {
    [CmdletBinding(DefaultParameterSetName = 'Path')]
    param([Parameter(ParameterSetName = 'Path', Mandatory = $true, Position = 0)][string[]]$Path,
        [Parameter(ParameterSetName = 'VMId', Mandatory = $true)][string]$VMId)
    if ($VMId) {
        $vm = Get-HVVMs | Where-Object { $_.Id -eq $VMId }
        if (-not $vm) { throw "Hyper-V was unable to find a virtual machine with ID `"$VMId`"." }
        $Path = @($vm.HardDrives | Where-Object { $_.Path } | ForEach-Object { $_.Path })
    }
    foreach ($p in $Path) { ConvertTo-HVDiskObject (Read-HVDisk $p) }
}

function Set-VHD {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Path, [string]$ParentPath, [string]$LeafPath, [switch]$IgnoreIdMismatch,
        [ValidateSet(512, 4096)][uint32]$PhysicalSectorSizeBytes)
    $disk = Read-HVDisk $Path
    if ($ParentPath) {
        if ($disk.VhdType -ne 'Differencing') { throw "The virtual hard disk '$($disk.Path)' is not a differencing disk: it has no parent." }
        if ($LeafPath) {
            $chain = @(); $d = Read-HVDisk $LeafPath
            while ($d) { $chain += $d.Path; $d = if ($d.ParentPath) { Read-HVDisk $d.ParentPath } }
            if ($chain -notcontains $disk.Path) { throw "The virtual hard disk '$($disk.Path)' is not in the chain of the leaf disk '$LeafPath'." }
        }
        $parent = Read-HVDisk $ParentPath
        if ($parent.VhdFormat -ne $disk.VhdFormat) { throw "The parent '$($parent.Path)' does not have the format of '$($disk.Path)' ($($disk.VhdFormat))." }
        if (-not $IgnoreIdMismatch -and $parent.DiskIdentifier -ne $disk.ParentIdentifier) {
            throw "The identifier of '$($parent.Path)' does not match the parent identifier recorded in '$($disk.Path)'."
        }
        $disk.ParentPath = $parent.Path
        $disk.ParentIdentifier = $parent.DiskIdentifier
    }
    if ($PhysicalSectorSizeBytes) {
        if ($disk.VhdFormat -ne 'VHDX') { throw "The physical sector size can only be set on a VHDX disk." }
        $disk.PhysicalSectorSize = $PhysicalSectorSizeBytes
    }
    Write-HVDisk $disk $disk.Allocated
}

function Resize-VHD {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Path, [Parameter(ParameterSetName = 'Size', Mandatory = $true)][uint64]$SizeBytes,
        [Parameter(ParameterSetName = 'Minimum', Mandatory = $true)][switch]$ToMinimumSize)
    $disk = Read-HVDisk $Path
    $minimum = (ConvertTo-HVDiskObject $disk).MinimumSize
    if ($ToMinimumSize) { $SizeBytes = $minimum }
    if ($SizeBytes -lt $disk.Size) {
        if ($disk.VhdFormat -eq 'VHD') { throw "The virtual hard disk '$($disk.Path)' cannot be shrunk: only a VHDX disk can." }
        if ($SizeBytes -lt $minimum) { throw "The size $SizeBytes is smaller than the minimum size of '$($disk.Path)' ($minimum)." }
    }
    $max = if ($disk.VhdFormat -eq 'VHD') { 2040GB } else { 64TB }
    if ($SizeBytes -gt $max) { throw "A $($disk.VhdFormat) disk cannot be larger than $($max / 1GB) GB." }
    if ($SizeBytes % $disk.LogicalSectorSize) { throw "The size $SizeBytes is not a multiple of the logical sector size ($($disk.LogicalSectorSize))." }
    $disk.Size = [long]$SizeBytes
    $disk.UsedBytes = [Math]::Min($disk.UsedBytes, $disk.Size)
    Write-HVDisk $disk $disk.Allocated
}

function Optimize-VHD {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Path,
        [ValidateSet('Full', 'Quick', 'Retrim', 'Pretrimmed', 'Prezeroed')][string]$Mode = 'Quick')
    foreach ($p in $Path) {
        $disk = Read-HVDisk $p
        if ($disk.VhdType -eq 'Fixed') { throw "The virtual hard disk '$($disk.Path)' is a fixed disk: only dynamic and differencing disks can be optimized." }
        $mount = Get-HVMount $disk.Path
        if ($mount -and -not $mount.ReadOnly) { throw "The virtual hard disk '$($disk.Path)' must be detached, or mounted read-only, to be optimized." }
        $vm = Get-HVDiskOwner $disk.Path
        if ($vm -and $vm.State -ne 'Off') { throw "The virtual hard disk '$($disk.Path)' is in use by the virtual machine '$($vm.Name)'." }
        if ($Mode -ne 'Retrim') { Write-HVDisk $disk $disk.UsedBytes }
    }
}

# Merges the differencing disk Path into its ancestor DestinationPath (its parent when not given):
# the disks between take their data there and are deleted, with Path.
function Merge-VHD {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Path, [Parameter(Position = 1)][string]$DestinationPath)
    $child = Read-HVDisk $Path
    if ($child.VhdType -ne 'Differencing') { throw "The virtual hard disk '$($child.Path)' is not a differencing disk: it has nothing to merge into." }
    $target = if ($DestinationPath) { Resolve-HVDiskPath $DestinationPath } else { $child.ParentPath }
    $merged = @($child)
    $d = $child
    while ($d.ParentPath -and $d.ParentPath -ne $target) { $d = Read-HVDisk $d.ParentPath; $merged += $d }
    if (-not $d.ParentPath) { throw "The virtual hard disk '$target' is not an ancestor of '$($child.Path)'." }
    $destination = Read-HVDisk $target
    foreach ($m in $merged) { Assert-HVDiskFree $m }
    $destination.Size = [Math]::Max($destination.Size, $child.Size)
    $destination.UsedBytes = [Math]::Min($destination.Size, $destination.UsedBytes + ($merged | Measure-Object -Property UsedBytes -Sum).Sum)
    Write-HVDisk $destination ([Math]::Max($destination.Allocated, $destination.UsedBytes))
    foreach ($m in $merged) { Remove-Item -LiteralPath $m.Path -Force }
}

# Writes the disk Path as a new disk DestinationPath (format by its extension) of type VHDType;
# a disk made from a differencing one holds the data of its whole chain.
function Convert-VHD {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Path, [Parameter(Mandatory = $true, Position = 1)][string]$DestinationPath,
        [ValidateSet('Fixed', 'Dynamic', 'Differencing')][string]$VHDType, [string]$ParentPath, [uint32]$BlockSizeBytes, [switch]$DeleteSource)
    $source = Read-HVDisk $Path
    Assert-HVDiskFree $source
    if (-not $VHDType) { $VHDType = $source.VhdType }
    $used = $source.UsedBytes
    if ($VHDType -ne 'Differencing') {
        $d = $source
        while ($d.ParentPath) { $d = Read-HVDisk $d.ParentPath; $used += $d.UsedBytes }
    } elseif (-not $ParentPath) { $ParentPath = $source.ParentPath }
    $format = Get-HVDiskFormat $DestinationPath
    $physical = if ($format -eq $source.VhdFormat -or $source.PhysicalSectorSize -eq 512) { $source.PhysicalSectorSize } else { 0 }
    $disk = New-HVDisk $DestinationPath $source.Size $VHDType $ParentPath $BlockSizeBytes $source.LogicalSectorSize $physical $used
    if ($DeleteSource) { Remove-Item -LiteralPath $source.Path -Force }
    ConvertTo-HVDiskObject (Read-HVDisk $disk.Path)
}

# True when the file is a whole virtual hard disk and each parent of its chain is there and is the
# one it was made from.
function Test-VHD {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Path)
    foreach ($p in $Path) {
        $full = Resolve-HVDiskPath $p
        if (-not (Test-Path -LiteralPath $full -PathType Leaf)) { throw "The system cannot find the file specified: '$full'." }
        $ok = $true
        try {
            $d = Read-HVDisk $full
            while ($ok) {
                if ($d.VhdType -eq 'Fixed' -and $d.Allocated -ne $d.Size) { $ok = $false }
                if (-not $d.ParentPath) { break }
                $id = $d.ParentIdentifier
                $d = Read-HVDisk $d.ParentPath
                if ($d.DiskIdentifier -ne $id) { $ok = $false }
            }
        } catch { $ok = $false }
        $ok
    }
}

function Mount-VHD {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Path, [switch]$NoDriveLetter, [switch]$ReadOnly, [switch]$Passthru)
    $hostRecord = Get-HVHost
    foreach ($p in $Path) {
        $disk = Read-HVDisk $p
        Assert-HVDiskFree $disk
        $mounted = @($hostRecord.MountedDisks | Where-Object { $_ })
        $number = @(Get-HVHostDisks).Count
        while ($mounted.DiskNumber -contains $number) { $number++ }
        $hostRecord | Add-Member -NotePropertyName MountedDisks -Force -NotePropertyValue ($mounted +
            [PSCustomObject]@{ Path = $disk.Path; DiskNumber = $number; ReadOnly = $ReadOnly.IsPresent; NoDriveLetter = $NoDriveLetter.IsPresent })
        Save-HVHost $hostRecord
        if ($Passthru) { ConvertTo-HVDiskObject $disk }
    }
}

function Dismount-VHD {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Path)
    $hostRecord = Get-HVHost
    foreach ($p in $Path) {
        $full = Resolve-HVDiskPath $p
        if (-not (Get-HVMount $full)) { throw "The virtual hard disk '$full' is not mounted on the host." }
        $hostRecord.MountedDisks = @($hostRecord.MountedDisks | Where-Object { $_.Path -ne $full })
        Save-HVHost $hostRecord
    }
}
