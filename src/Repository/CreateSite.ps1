# Creates the site Site in the container Path (the forest's Sites container when empty)
# (New-ADObject), with its Servers container when Servers is True and its NTDS Site Settings
# when NTDS is True.
try {
    $path = $%id%Path%id%
    if ([string]::IsNullOrEmpty($path)) { $path = 'CN=Sites,' + (Get-ADRootDSE -ErrorAction Stop).configurationNamingContext }
    $site = New-ADObject -Name $%id%Site%id% -Type site -Path $path -PassThru -ErrorAction Stop
    if ($%id%Servers%id% -eq 'True') { New-ADObject -Name 'Servers' -Type serversContainer -Path $site.DistinguishedName -ErrorAction Stop }
    if ($%id%NTDS%id% -eq 'True') { New-ADObject -Name 'NTDS Site Settings' -Type nTDSSiteSettings -Path $site.DistinguishedName -ErrorAction Stop }
    $msg = "Created the site " + $site.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the site " + $%id%Site%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
