# Adds the user UserAlias (UserDisplayName, Email) to the SharePoint site SiteURL and its group
# GroupName (New-SPUser of the SharePoint snap-in), as the administrator AdminName: on Windows in
# a session on this server opened with his credentials, elsewhere (the stand-in) in this one.
# Hands Result and ResultString back in one Hashtable.
try {
    $cred = New-Object System.Management.Automation.PSCredential($%id%AdminName%id%, (ConvertTo-SecureString $%id%Password%id% -AsPlainText -Force))
    $work = {
        param($url, $alias, $displayName, $email, $group)
        if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
        New-SPUser -UserAlias $alias -Web $url -DisplayName $displayName -Email $email -Group $group -ErrorAction Stop
    }
    $arguments = @($%id%SiteURL%id%, $%id%UserAlias%id%, $%id%UserDisplayName%id%, $%id%Email%id%, $%id%GroupName%id%)
    if ($env:OS -eq 'Windows_NT') { $user = Invoke-Command -ComputerName $env:COMPUTERNAME -Credential $cred -ScriptBlock $work -ArgumentList $arguments -ErrorAction Stop }
    else { $user = & $work @arguments }
    $%id%ResultString%id% = "Added " + $user.UserLogin + " to the group " + $%id%GroupName%id% + " of " + $%id%SiteURL%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not add " + $%id%UserAlias%id% + " to the site " + $%id%SiteURL%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
