# Requires strong passwords (StrongPasswordTrueFalse True) or stops requiring them (False) for the
# Office 365 user SEmailAddress, or for every user when SingleUserOrAll is All (Set-MsolUser of
# module MSOnline).
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $strong = $%id%StrongPasswordTrueFalse%id% -eq 'True'
    if ($%id%SingleUserOrAll%id% -eq 'All') { $names = @(Get-MsolUser -All -ErrorAction Stop | ForEach-Object UserPrincipalName) }
    else { $names = @($%id%SEmailAddress%id%) }
    foreach ($name in $names) { Set-MsolUser -UserPrincipalName $name -StrongPasswordRequired $strong -ErrorAction Stop }
    $%id%ResultString%id% = "Set strong passwords required to " + $strong + " for " + $names.Count + " users"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not set the strong password setting: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
