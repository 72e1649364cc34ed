# Enables the integration service ServiceName of the virtual machine VMName, or all its integration
# services when EnableAllServices is True (Enable-VMIntegrationService).
try {
    $name = $%id%VMName%id%
    if ($%id%EnableAllServices%id% -eq 'True') {
        $services = @((Get-VMIntegrationService -VMName $name -ErrorAction Stop).Name)
    } else {
        $services = @($%id%ServiceName%id%)
    }
    Enable-VMIntegrationService -VMName $name -Name $services -ErrorAction Stop
    $msg = "Enabled the integration services " + ($services -join ', ') + " of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not enable the integration service of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
