# Attaches the database Database to the SQL Server Server from the data file DatabaseMdfFile and
# the log file DatabaseLogFile (when empty, SQL Server builds a new log), through the engine's
# SqlUtils (CREATE DATABASE ... FOR ATTACH, Windows authentication).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $sqlUtils = New-Object PolicyExecutor.SqlUtils
    $sqlUtils.AttachDatabase($%id%Server%id%, $%id%Database%id%, $%id%DatabaseMdfFile%id%, $%id%DatabaseLogFile%id%)
    $msg = "Attached the database " + $%id%Database%id% + " to " + $%id%Server%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not attach the database " + $%id%Database%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
