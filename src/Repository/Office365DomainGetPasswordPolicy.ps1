# The password policy of the domain DomainName of the Office 365 tenant (Get-MsolPasswordPolicy
# of module MSOnline): the days a password stays valid and the days of notice before it expires.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $policy = Get-MsolPasswordPolicy -DomainName $%id%DomainName%id% -ErrorAction Stop
    $%id%ValidityPeriod%id% = [int]$policy.ValidityPeriod
    $%id%NotificationDays%id% = [int]$policy.NotificationDays
    $%id%ResultString%id% = "Passwords of " + $%id%DomainName%id% + " are valid for " + $%id%ValidityPeriod%id% + " days, with " + $%id%NotificationDays%id% + " days notice"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the password policy of " + $%id%DomainName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ValidityPeriod = $%id%ValidityPeriod%id%; NotificationDays = $%id%NotificationDays%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
