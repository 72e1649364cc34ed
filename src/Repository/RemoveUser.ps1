# Removes the user UserName from the SharePoint site SiteURL (Remove-SPUser of the SharePoint
# snap-in), as the administrator AdminName: on Windows in a session on this server opened with his
# credentials, elsewhere (the stand-in) in this one. Hands Result and ResultString back in one Hashtable.
try {
    $cred = New-Object System.Management.Automation.PSCredential($%id%AdminName%id%, (ConvertTo-SecureString $%id%Password%id% -AsPlainText -Force))
    $work = {
        param($url, $user)
        if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
        Remove-SPUser -Identity $user -Web $url -Confirm:$false -ErrorAction Stop
    }
    $arguments = @($%id%SiteURL%id%, $%id%UserName%id%)
    if ($env:OS -eq 'Windows_NT') { Invoke-Command -ComputerName $env:COMPUTERNAME -Credential $cred -ScriptBlock $work -ArgumentList $arguments -ErrorAction Stop }
    else { & $work @arguments }
    $%id%ResultString%id% = "Removed " + $%id%UserName%id% + " from " + $%id%SiteURL%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not remove " + $%id%UserName%id% + " from the site " + $%id%SiteURL%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
