# Creates the user User (logon name and alias; UPN, first and last name, in the organizational
# unit OU) with a mailbox in the database DB. With MustChangePWD True the user must change the
# password Password at the next logon. Runs in the child PowerShell and hands back one table of
# outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $user = $%id%User%id%
    $name = ($%id%FName%id% + ' ' + $%id%LName%id%).Trim()
    if (-not $name) { $name = $user }
    $password = ConvertTo-SecureString $%id%Password%id% -AsPlainText -Force
    $mailbox = New-Mailbox -Name $name -DisplayName $name -Alias $user -SamAccountName $user -UserPrincipalName $%id%UPN%id% `
        -Password $password -FirstName $%id%FName%id% -LastName $%id%LName%id% -Database $%id%DB%id% `
        -OrganizationalUnit $%id%OU%id% -ResetPasswordOnNextLogon ($%id%MustChangePWD%id% -eq 'True') -ErrorAction Stop
    $msg = "Created the mailbox " + $mailbox.PrimarySmtpAddress + " of " + $mailbox.DistinguishedName + " in " + $mailbox.Database
    Log(2, $msg)
    @{ Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not create the mailbox of " + $%id%User%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
