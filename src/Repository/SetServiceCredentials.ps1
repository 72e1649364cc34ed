# Sets the account Service runs under. AccountType "User Account" takes User and Password; the
# built-in accounts (Local System, Local Service, Network Service) need neither.
try {
    $name = $%id%Service%id%
    $accountType = [string]$%id%AccountType%id%
    $user = $%id%User%id%
    $password = $%id%Password%id%
    switch (($accountType -replace '\s', '').ToLowerInvariant()) {
        'useraccount' {
            if ([string]::IsNullOrEmpty($user)) { throw 'A user account needs a user name' }
            $account = $user
        }
        'localsystem' { $account = 'LocalSystem'; $password = '' }
        'localservice' { $account = 'NT AUTHORITY\LocalService'; $password = '' }
        'networkservice' { $account = 'NT AUTHORITY\NetworkService'; $password = '' }
        default { throw ("Unknown account type " + $accountType) }
    }
    if ([string]::IsNullOrEmpty($password)) {
        $secure = New-Object System.Security.SecureString
    } else {
        $secure = ConvertTo-SecureString -String $password -AsPlainText -Force
    }
    $credential = New-Object System.Management.Automation.PSCredential -ArgumentList $account, $secure
    $service = Get-Service -Name $name -ErrorAction Stop
    Set-Service -Name $service.Name -Credential $credential -ErrorAction Stop
    $msg = "The service " + $service.Name + " now runs as " + $account
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the account of the service " + $%id%Service%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
