# Stand-in for Invoke-Sqlcmd of the SqlServer module. It holds the SQL Server instances of this
# computer, each a folder under <state>/sqlserver, where <state> is $env:PEE_STANDIN_STATE
# (default: pee-standin in the system temp folder):
#   sqlserver/<Instance>/                 an instance (MSSQLSERVER is the default instance)
#   sqlserver/<Instance>/logins.json      its SQL Server logins and their passwords: { "sa": "..." }
#   sqlserver/<Instance>/<Database>.mdf   one SQLite file per database (master is made on first use)
#   sqlserver/<Instance>/Backup/          its default backup folder
# A query runs on the database's SQLite file through Microsoft.Data.Sqlite (the program carries it,
# over the system's SQLite), with temporary views named as the SQL Server catalog views the
# catalogue scripts read (sys.databases, sys.database_files, sys.schemas, sys.tables, sys.indexes,
# sys.dm_db_partition_stats, sys.dm_db_index_physical_stats), made from SQLite's own catalog and its
# dbstat table. Sizes are counted in SQL Server's 8-KB pages; database_id is the place of the
# database in the instance's list (master first, then by name); object_id is the table's root page.
# SQL Server's statements that the catalogue scripts send are carried out by SQLite's counterparts:
#   CREATE DATABASE d                               a new SQLite file with 8-KB pages
#   DBCC CHECKDB | CHECKALLOC | CHECKCATALOG | CHECKTABLE ('t') WITH TABLERESULTS
#       integrity_check | quick_check | integrity_check of sqlite_schema | integrity_check of t;
#       a row for each line SQLite reports (Level 10 for "ok", 16 for a fault)
#   ALTER INDEX ALL ON t REBUILD | REORGANIZE       REINDEX t (SQLite rebuilds an index one way only)
#   UPDATE STATISTICS t [WITH FULLSCAN | SAMPLE n PERCENT | ROWS | RESAMPLE [, ALL | COLUMNS | INDEX]]
#       ANALYZE t, with analysis_limit for a sample
#   DBCC SHRINKDATABASE (0 [, target] [, NOTRUNCATE | TRUNCATEONLY]), DBCC SHRINKFILE (1, ...)
#       VACUUM (none with NOTRUNCATE), then SQL Server's row of sizes from page_count and
#       freelist_count; SQLite leaves no free space, so the target is not used
#   BACKUP DATABASE d TO DISK = N'file'             a copy of the file (a relative path is in Backup/)
# Anything else runs as given. Windows authentication (no -Username) is the account running the
# program, which the instance lets in; a SQL login must be in logins.json with its password.
# Instances, databases and tables are named without regard to case.

Add-Type -AssemblyName Microsoft.Data.Sqlite

$script:NetworkError = 'A network-related or instance-specific error occurred while establishing a connection to SQL Server. The server was not found or was not accessible. Verify that the instance name is correct and that SQL Server is configured to allow remote connections. ({0})'
$script:Ident = '(?:\[(?:[^\]]|\]\])+\]|[A-Za-z_][\w@#$]*)'
$script:Object = "(?:$script:Ident\s*\.\s*)?$script:Ident"
$script:Literal = "N?'((?:[^']|'')*)'"

$script:Catalog = @'
CREATE TEMP TABLE "sys.databases" (name TEXT, database_id INTEGER, state_desc TEXT);
CREATE TEMP TABLE "sys.database_files" (file_id INTEGER, type INTEGER, type_desc TEXT, name TEXT, physical_name TEXT, size INTEGER, max_size INTEGER, state_desc TEXT);
CREATE TEMP VIEW "sys.schemas" AS SELECT 1 AS schema_id, 'dbo' AS name;
CREATE TEMP VIEW "sys.tables" AS SELECT rootpage AS object_id, name, 1 AS schema_id, 'U' AS type, 0 AS is_ms_shipped
    FROM main.sqlite_schema WHERE type = 'table' AND substr(name, 1, 7) <> 'sqlite_';
CREATE TEMP VIEW "sys.indexes" AS
    SELECT object_id, 1 AS index_id, name, 'CLUSTERED' AS type_desc, name AS btree FROM "sys.tables"
    UNION ALL
    SELECT t.object_id, 1 + (SELECT COUNT(*) FROM main.sqlite_schema AS j WHERE j.type = 'index' AND j.tbl_name = i.tbl_name AND j.rootpage <= i.rootpage),
        i.name, 'NONCLUSTERED', i.name
    FROM main.sqlite_schema AS i JOIN "sys.tables" AS t ON t.name = i.tbl_name WHERE i.type = 'index';
CREATE TEMP VIEW "sys.dm_db_partition_stats" AS
    SELECT i.object_id, i.index_id, 1 AS partition_number,
        SUM(CASE WHEN p.pagetype = 'leaf' OR (i.index_id > 1 AND p.pagetype = 'internal') THEN p.ncell ELSE 0 END) AS row_count,
        (SUM(p.pgsize) + 8191) / 8192 AS reserved_page_count,
        (SUM(p.pgsize - p.unused) + 8191) / 8192 AS used_page_count
    FROM "sys.indexes" AS i JOIN main.dbstat AS p ON p.name = i.btree GROUP BY i.object_id, i.index_id;
CREATE TEMP VIEW "sys.dm_db_index_physical_stats" AS
    WITH pages AS (SELECT name, pageno, pagetype, ncell, payload, pgsize,
        LEAD(pageno) OVER (PARTITION BY name, pagetype ORDER BY path) AS nextpage FROM main.dbstat)
    SELECT i.object_id, i.index_id, 1 AS partition_number,
        CASE i.index_id WHEN 1 THEN 'CLUSTERED INDEX' ELSE 'NONCLUSTERED INDEX' END AS index_type_desc,
        100.0 * TOTAL(p.pagetype = 'leaf' AND p.nextpage <> p.pageno + 1) / MAX(1, SUM(p.pagetype = 'leaf')) AS avg_fragmentation_in_percent,
        (SUM(p.pgsize) + 8191) / 8192 AS page_count,
        1.0 * SUM(CASE WHEN p.pagetype <> 'internal' THEN p.payload ELSE 0 END) / MAX(1, SUM(CASE WHEN p.pagetype = 'leaf' THEN p.ncell ELSE 0 END)) AS avg_record_size_in_bytes,
        SUM(CASE WHEN p.pagetype = 'leaf' THEN p.ncell ELSE 0 END) AS record_count,
        0 AS compressed_page_count
    FROM "sys.indexes" AS i JOIN pages AS p ON p.name = i.btree GROUP BY i.object_id, i.index_id;
'@

function Get-SqlStandInFolder {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path $root 'sqlserver'
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

# "[tcp:|np:|lpc:]computer[\instance][,port]" or "[np:]\\computer\pipe\[MSSQL$instance\]sql\query"
# -> the instance's folder. A port is not needed: the instance is named.
function Resolve-SqlInstance([string]$ServerInstance) {
    $name = $ServerInstance.Trim()
    if ($name -match '^([A-Za-z]+):(.*)$') {
        if (@('tcp', 'np', 'lpc', 'admin') -notcontains $Matches[1]) { throw ($script:NetworkError -f 'provider: SQL Network Interfaces, error: 25 - Connection string is not valid') }
        $name = $Matches[2]
    }
    if ($name -match '^\\\\([^\\]+)\\pipe\\(.+)$') {
        $computer = $Matches[1]
        $pipe = $Matches[2]
        $instance = if ($pipe -eq 'sql\query') { 'MSSQLSERVER' } elseif ($pipe -match '^MSSQL\$([^\\]+)\\sql\\query$') { $Matches[1] }
    } else {
        $computer, $instance = $name.Split(',')[0].Split('\', 2)
        if (-not $instance) { $instance = 'MSSQLSERVER' }
    }
    $local = @('', '.', '(local)', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer
    $folder = if ($local -and $instance) { Get-ChildItem -LiteralPath (Get-SqlStandInFolder) -Directory | Where-Object Name -eq $instance | Select-Object -First 1 }
    if (-not $folder) { throw ($script:NetworkError -f 'provider: Named Pipes Provider, error: 40 - Could not open a connection to SQL Server') }
    $folder.FullName
}

function Assert-SqlLogin([string]$Folder, [string]$Username, [string]$Password) {
    if ([string]::IsNullOrEmpty($Username)) { return }
    $file = Join-Path $Folder 'logins.json'
    $logins = if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json -AsHashtable } else { @{} }
    $login = @($logins.Keys) | Where-Object { $_ -eq $Username } | Select-Object -First 1
    if (-not $login -or [string]$logins[$login] -cne $Password) { throw "Login failed for user '$Username'." }
}

function Open-SqliteFile([string]$Path, [string]$Mode = 'ReadWrite') {
    $builder = [Microsoft.Data.Sqlite.SqliteConnectionStringBuilder]::new()
    $builder.DataSource = $Path
    $builder.Mode = $Mode
    $builder.Pooling = $false
    $connection = [Microsoft.Data.Sqlite.SqliteConnection]::new($builder.ConnectionString)
    $connection.Open()
    $connection
}

function New-SqliteFile([string]$Path) {
    $connection = Open-SqliteFile $Path 'ReadWriteCreate'
    try { Invoke-SqliteCommand $connection 'PRAGMA page_size = 8192; VACUUM' | Out-Null } finally { $connection.Dispose() }
}

# The instance's databases, master first and then by name: Name, Id (database_id), Path.
function Get-SqlDatabases([string]$Folder) {
    $master = Join-Path $Folder 'master.mdf'
    if (-not (Test-Path -LiteralPath $master)) { New-SqliteFile $master }
    $id = 0
    foreach ($file in Get-ChildItem -LiteralPath $Folder -Filter '*.mdf' -File | Sort-Object { $_.BaseName -ne 'master' }, BaseName) {
        [PSCustomObject]@{ Name = $file.BaseName; Id = ++$id; Path = $file.FullName }
    }
}

# Runs SQL with @name parameters; writes the rows of each result set as DataRows, as Invoke-Sqlcmd does.
function Invoke-SqliteCommand($Connection, [string]$Sql, [hashtable]$Parameters = @{}) {
    $command = $Connection.CreateCommand()
    $command.CommandText = $Sql
    foreach ($key in $Parameters.Keys) { [void]$command.Parameters.AddWithValue('@' + $key, $Parameters[$key]) }
    $reader = $command.ExecuteReader()
    try {
        do {
            if ($reader.FieldCount -gt 0) {
                $table = [System.Data.DataTable]::new()
                for ($i = 0; $i -lt $reader.FieldCount; $i++) {
                    if ($table.Columns.Contains($reader.GetName($i))) { throw 'Duplicate column names are not permitted in SQL PowerShell. To repeat a column, use a column alias for the duplicate column in the format Column_Name AS New_Name.' }
                    [void]$table.Columns.Add($reader.GetName($i), [object])
                }
                while ($reader.Read()) {
                    $values = [object[]]::new($reader.FieldCount)
                    [void]$reader.GetValues($values)
                    [void]$table.Rows.Add($values)
                }
                $table.Rows
            }
        } while ($reader.NextResult())
    } finally {
        $reader.Dispose()
        $command.Dispose()
    }
}

function ConvertFrom-SqlIdentifier([string]$Text) {
    if ($Text.StartsWith('[')) { $Text.Substring(1, $Text.Length - 2).Replace(']]', ']') } else { $Text }
}

function ConvertTo-SqliteName([string]$Name) { '"' + $Name.Replace('"', '""') + '"' }

# "[dbo].[t]", "dbo.t" or "t" -> the table's row of sqlite_schema (name, object_id).
function Resolve-SqlTable($Connection, [string]$Text) {
    $table = $null
    if ($Text.Trim() -match "^(?:($script:Ident)\s*\.\s*)?($script:Ident)$") {
        $schema = if ($Matches[1]) { ConvertFrom-SqlIdentifier $Matches[1] } else { 'dbo' }
        $name = ConvertFrom-SqlIdentifier $Matches[2]
        if ($schema -eq 'dbo') {
            $table = Invoke-SqliteCommand $Connection "SELECT name, object_id FROM `"sys.tables`" WHERE name = @name COLLATE NOCASE" @{ name = $name } | Select-Object -First 1
        }
    }
    if (-not $table) { throw "Cannot find the object `"$Text`" because it does not exist or you do not have permissions." }
    $table
}

function Get-SqliteSizes($Connection, $Database) {
    Invoke-SqliteCommand $Connection ('SELECT @id AS DbId, 1 AS FileId, (c.page_count * s.page_size + 8191) / 8192 AS CurrentSize,' +
        ' ((c.page_count - f.freelist_count) * s.page_size + 8191) / 8192 AS MinimumSize, ((c.page_count - f.freelist_count) * s.page_size + 8191) / 8192 AS UsedPages,' +
        ' ((c.page_count - f.freelist_count) * s.page_size + 8191) / 8192 AS EstimatedPages FROM pragma_page_count AS c, pragma_page_size AS s, pragma_freelist_count AS f') @{ id = $Database.Id }
}

# Carries out one statement on the open database (see the top of this file).
function Invoke-SqlStatement($Connection, [string]$Folder, $Database, $Databases, [string]$Sql) {
    if ($Sql -match "^CREATE\s+DATABASE\s+($script:Ident)$") {
        $name = ConvertFrom-SqlIdentifier $Matches[1]
        if ($Databases.Name -contains $name) { throw "Database '$name' already exists. Choose a different database name." }
        New-SqliteFile (Join-Path $Folder ($name + '.mdf'))
    } elseif ($Sql -match "^BACKUP\s+DATABASE\s+($script:Ident)\s+TO\s+DISK\s*=\s*$script:Literal$") {
        $name = ConvertFrom-SqlIdentifier $Matches[1]
        $path = $Matches[2].Replace("''", "'")
        $source = $Databases | Where-Object Name -eq $name | Select-Object -First 1
        if (-not $source) { throw "Database '$name' does not exist. Make sure that the name is entered correctly." }
        if (-not [System.IO.Path]::IsPathRooted($path)) { $path = Join-Path (Join-Path $Folder 'Backup') $path }
        New-Item -ItemType Directory -Path (Split-Path $path) -Force | Out-Null
        Copy-Item -LiteralPath $source.Path -Destination $path -Force
        Write-Verbose ("BACKUP DATABASE successfully processed " + [math]::Ceiling((Get-Item -LiteralPath $path).Length / 8192) + " pages.")
    } elseif ($Sql -match "^DBCC\s+(CHECKDB|CHECKALLOC|CHECKCATALOG|CHECKTABLE\s*\(\s*$script:Literal\s*\))\s+WITH\s+TABLERESULTS$") {
        $check = @{ pragma = 'integrity_check'; from = 'pragma_integrity_check'; object = 0; table = $null }
        $literal = $Matches[2]
        switch -Regex ($Matches[1]) {
            '^CHECKALLOC' { $check.pragma = 'quick_check'; $check.from = 'pragma_quick_check' }
            '^CHECKCATALOG' { $check.from = 'pragma_integrity_check(@table)'; $check.table = 'sqlite_schema'; $check.object = 1 }
            '^CHECKTABLE' {
                $table = Resolve-SqlTable $Connection $literal.Replace("''", "'")
                $check.from = 'pragma_integrity_check(@table)'; $check.table = $table.name; $check.object = $table.object_id
            }
        }
        Invoke-SqliteCommand $Connection ("SELECT 0 AS Error, CASE WHEN $($check.pragma) = 'ok' THEN 10 ELSE 16 END AS Level, 1 AS State, $($check.pragma) AS MessageText," +
            " @id AS DbId, @object AS ObjectId, 0 AS IndexId, 0 AS PartitionId, 0 AS AllocUnitId FROM $($check.from)") @{ id = $Database.Id; object = $check.object; table = $check.table }
    } elseif ($Sql -match "^ALTER\s+INDEX\s+ALL\s+ON\s+($script:Object)\s+(REBUILD|REORGANIZE)$") {
        $table = Resolve-SqlTable $Connection $Matches[1]
        Invoke-SqliteCommand $Connection ('REINDEX ' + (ConvertTo-SqliteName $table.name))
    } elseif ($Sql -match "^UPDATE\s+STATISTICS\s+($script:Object)(?:\s+WITH\s+(FULLSCAN|RESAMPLE|SAMPLE\s+(\d+)\s+(PERCENT|ROWS))(?:\s*,\s*(?:ALL|COLUMNS|INDEX))?)?$") {
        $sample, $unit = $Matches[3], $Matches[4]
        $table = Resolve-SqlTable $Connection $Matches[1]
        $limit = 0
        if ($unit -eq 'ROWS') { $limit = [long]$sample }
        elseif ($unit -eq 'PERCENT' -and [long]$sample -lt 100) {
            $rows = (Invoke-SqliteCommand $Connection ('SELECT COUNT(*) AS n FROM ' + (ConvertTo-SqliteName $table.name))).n
            $limit = [math]::Max(1, [math]::Ceiling($rows * [long]$sample / 100))
        }
        Invoke-SqliteCommand $Connection ("PRAGMA analysis_limit = $limit; ANALYZE " + (ConvertTo-SqliteName $table.name)) | Out-Null
    } elseif ($Sql -match '^DBCC\s+(SHRINKDATABASE\s*\(\s*0|SHRINKFILE\s*\(\s*(\d+))\s*(?:,\s*\d+\s*)?(?:,\s*(NOTRUNCATE|TRUNCATEONLY)\s*)?\)$') {
        if ($Matches[2] -and $Matches[2] -ne '1') { throw ("Could not locate file '" + $Matches[2] + "' for database '" + $Database.Name + "' in sys.database_files. The file either does not exist, or was dropped.") }
        if ($Matches[3] -ne 'NOTRUNCATE') { Invoke-SqliteCommand $Connection 'VACUUM' }
        Get-SqliteSizes $Connection $Database
    } else {
        $Sql = [regex]::Replace($Sql, '\bsys\.dm_db_index_physical_stats\s*\((?:[^()]|\([^()]*\))*\)', '"sys.dm_db_index_physical_stats"', 'IgnoreCase')
        $Sql = [regex]::Replace($Sql, '\bsys\.(databases|database_files|schemas|tables|indexes|dm_db_partition_stats)\b', '"sys.$1"', 'IgnoreCase')
        Invoke-SqliteCommand $Connection $Sql
    }
}

function Invoke-Sqlcmd {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0)][string]$Query,
        [string]$ServerInstance = '.',
        [string]$Database,
        [string]$Username,
        [string]$Password
    )
    $connection = $null
    try {
        $folder = Resolve-SqlInstance $ServerInstance
        Assert-SqlLogin $folder $Username $Password
        $databases = @(Get-SqlDatabases $folder)
        $name = if ([string]::IsNullOrEmpty($Database)) { 'master' } else { $Database }
        $current = $databases | Where-Object Name -eq $name | Select-Object -First 1
        if (-not $current) { throw "Cannot open database `"$name`" requested by the login. The login failed." }
        $connection = Open-SqliteFile $current.Path
        Invoke-SqliteCommand $connection $script:Catalog | Out-Null
        foreach ($db in $databases) { Invoke-SqliteCommand $connection "INSERT INTO `"sys.databases`" VALUES (@name, @id, 'ONLINE')" @{ name = $db.Name; id = $db.Id } }
        Invoke-SqliteCommand $connection ("INSERT INTO `"sys.database_files`" SELECT 1, 0, 'ROWS', @name, @path, (c.page_count * s.page_size + 8191) / 8192, -1, 'ONLINE'" +
            ' FROM pragma_page_count AS c, pragma_page_size AS s') @{ name = $current.Name; path = $current.Path }
        Invoke-SqlStatement $connection $folder $current $databases $Query.Trim().TrimEnd(';').Trim()
    } catch {
        $e = $_.Exception
        while ($e -is [System.Management.Automation.MethodInvocationException] -and $e.InnerException) { $e = $e.InnerException }
        $PSCmdlet.ThrowTerminatingError([System.Management.Automation.ErrorRecord]::new($e, 'SqlError,Invoke-Sqlcmd', [System.Management.Automation.ErrorCategory]::InvalidOperation, $ServerInstance))
    } finally {
        if ($connection) { $connection.Dispose() }
    }
}
