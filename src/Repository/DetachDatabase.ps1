# Detaches the database Database from the SQL Server Server through the engine's SqlUtils
# (sp_detach_db, Windows authentication), updating its statistics first when UpdateStatistics
# is True.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $sqlUtils = New-Object PolicyExecutor.SqlUtils
    $sqlUtils.DetachDatabase($%id%Server%id%, $%id%Database%id%, $%id%UpdateStatistics%id% -eq 'True')
    $msg = "Detached the database " + $%id%Database%id% + " from " + $%id%Server%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not detach the database " + $%id%Database%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
