# Signs in to the Office 365 tenant's online directory (Connect-MsolService of module MSOnline)
# with the administrator's name and password. Runs in the policy's own runspace, where the
# connection stays open for the steps after it.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $msg = "Connected to Office 365 as " + $%id%SOffice365AdminUsername%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not connect to Office 365 as " + $%id%SOffice365AdminUsername%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
