# The folders of the Exchange Online mailbox EmailAddress with their items and sizes
# (Get-MailboxFolderStatistics of module ExchangeOnlineManagement): all of them when
# GETFORALLFOLDERSORONEFOLDER is True, otherwise the folder Folder (a name or a path such as
# Inbox/Projects); with their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $folders = @(Get-MailboxFolderStatistics -Identity $%id%EmailAddress%id% -ErrorAction Stop)
    if ($%id%GETFORALLFOLDERSORONEFOLDER%id% -ne 'True') {
        $path = '/' + ([string]$%id%Folder%id% -replace '\\', '/').Trim('/')
        $folders = @($folders | Where-Object { $_.FolderPath -eq $path -or $_.Name -eq $%id%Folder%id% })
        if (-not $folders) { throw ("The mailbox has no folder " + $%id%Folder%id%) }
    }
    $%id%FOLDERSTATS%id% = @($folders | Select-Object Name, FolderPath, FolderType, ItemsInFolder, @{ n = 'FolderSize'; e = { [string]$_.FolderSize } },
        ItemsInFolderAndSubfolders, @{ n = 'FolderAndSubfolderSize'; e = { [string]$_.FolderAndSubfolderSize } })
    $%id%FOLDERCOUNT%id% = $%id%FOLDERSTATS%id%.Count
    $%id%ResultString%id% = "Read " + $%id%FOLDERCOUNT%id% + " folders of the mailbox " + $%id%EmailAddress%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the folders of the mailbox " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ FOLDERSTATS = $%id%FOLDERSTATS%id%; FOLDERCOUNT = $%id%FOLDERCOUNT%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
