# Imports the export file Path into the SharePoint site SiteURL (Import-SPWeb of the SharePoint
# snap-in); UpdateVersions (Append, Overwrite or Ignore) says what happens to what the site already
# has. Runs as the administrator AdminName: on Windows in a session on this server opened with his
# credentials, elsewhere (the stand-in) in this one. Hands Result and ResultString back in one Hashtable.
try {
    $cred = New-Object System.Management.Automation.PSCredential($%id%AdminName%id%, (ConvertTo-SecureString $%id%Password%id% -AsPlainText -Force))
    $work = {
        param($url, $path, $versions)
        if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
        Import-SPWeb -Identity $url -Path $path -UpdateVersions $versions -ErrorAction Stop
    }
    $arguments = @($%id%SiteURL%id%, $%id%Path%id%, $%id%UpdateVersions%id%)
    if ($env:OS -eq 'Windows_NT') { Invoke-Command -ComputerName $env:COMPUTERNAME -Credential $cred -ScriptBlock $work -ArgumentList $arguments -ErrorAction Stop }
    else { & $work @arguments }
    $%id%ResultString%id% = "Imported " + $%id%Path%id% + " into " + $%id%SiteURL%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not import " + $%id%Path%id% + " into the site " + $%id%SiteURL%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
