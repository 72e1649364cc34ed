# The licence plans (account SKUs) of the Office 365 tenant with their units (Get-MsolAccountSku
# of module MSOnline) and their number.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $%id%AccountSKU%id% = @(Get-MsolAccountSku -ErrorAction Stop |
        Select-Object AccountSkuId, SkuPartNumber, ActiveUnits, ConsumedUnits, WarningUnits, SuspendedUnits, LockedOutUnits)
    $%id%AccountSKUCount%id% = $%id%AccountSKU%id%.Count
    $%id%ResultString%id% = "The tenant has " + $%id%AccountSKUCount%id% + " licence plans"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the licence plans: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ AccountSKU = $%id%AccountSKU%id%; AccountSKUCount = $%id%AccountSKUCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
