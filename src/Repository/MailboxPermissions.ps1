# The permissions on the mailbox Email: each user with its access rights, and whether the entry is
# inherited or denies. Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $list = @(Get-MailboxPermission -Identity $%id%Email%id% -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ User = [string]$_.User; AccessRights = (@($_.AccessRights | ForEach-Object { [string]$_ }) -join ', '); IsInherited = [bool]$_.IsInherited; Deny = [bool]$_.Deny }
    })
    $msg = "The mailbox " + $%id%Email%id% + " has " + $list.Count + " permission entries"
    Log(2, $msg)
    @{ MailboxPermissionList = $list; Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not read the permissions of the mailbox " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
