# Takes the computer Computer out of its domain into the workgroup WORKGROUP, as the domain user
# ComputerUser with the password ComputerPassword, whose rights disable its computer account
# (Remove-Computer). It leaves at its next restart.
try {
    $password = ConvertTo-SecureString -String $%id%ComputerPassword%id% -AsPlainText -Force
    $credential = New-Object System.Management.Automation.PSCredential($%id%ComputerUser%id%, $password)
    Remove-Computer -ComputerName $%id%Computer%id% -UnjoinDomainCredential $credential -WorkgroupName 'WORKGROUP' -Force -ErrorAction Stop -WarningAction SilentlyContinue
    $msg = "Took " + $%id%Computer%id% + " out of its domain; it takes effect at the next restart"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not take " + $%id%Computer%id% + " out of its domain: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
