# The item count and size of the folders of the mailbox Email: of the folder Folder (its name or
# path, with its subfolders), or of all folders when Folder is empty or All. Runs in the child
# PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $folder = ([string]$%id%Folder%id%).Trim()
    $path = '/' + $folder.Trim('/')
    $all = [string]::IsNullOrEmpty($folder) -or $folder -eq 'All'
    $stats = @(Get-MailboxFolderStatistics -Identity $%id%Email%id% -ErrorAction Stop | Where-Object {
        $all -or $_.Name -eq $folder -or $_.FolderPath -eq $path -or $_.FolderPath -like ($path + '/*') } | ForEach-Object {
            [PSCustomObject]@{ Name = $_.Name; FolderPath = $_.FolderPath; FolderType = [string]$_.FolderType; ItemsInFolder = $_.ItemsInFolder; FolderSize = $_.FolderSize.ToString() }
        })
    if ($stats.Count -eq 0) { throw ("the mailbox has no folder " + $folder) }
    $msg = "Read the statistics of " + $stats.Count + " folders of " + $%id%Email%id%
    Log(2, $msg)
    @{ FolderStatistics = $stats; Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not read the folder statistics of " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
