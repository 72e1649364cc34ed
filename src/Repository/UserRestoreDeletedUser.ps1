# Restores the deleted Office 365 user EmailAddress (Restore-MsolUser of module MSOnline), under
# the new name NewEmailAddress when that is given.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $params = @{ UserPrincipalName = $%id%EmailAddress%id%; AutoReconcileProxyConflicts = $true }
    if (-not [string]::IsNullOrEmpty($%id%NewEmailAddress%id%) -and $%id%NewEmailAddress%id% -ne $%id%EmailAddress%id%) { $params.NewUserPrincipalName = $%id%NewEmailAddress%id% }
    Restore-MsolUser @params -ErrorAction Stop | Out-Null
    $%id%ResultString%id% = "Restored the user " + $%id%EmailAddress%id%
    if ($params.NewUserPrincipalName) { $%id%ResultString%id% += " as " + $params.NewUserPrincipalName }
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not restore the user " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
