# Creates an Office 365 user for each row of the CSV file CSVFileLocation (New-MsolUser of module
# MSOnline): the columns named as the text parameters of New-MsolUser (UserPrincipalName,
# DisplayName, FirstName, LastName, Password, UsageLocation, LicenseAssignment, ...) are passed on.
# UserArray holds each row with the new user's ObjectId and password (made up when none is given).
$created = @()
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $rows = @(Import-Csv -LiteralPath $%id%CSVFileLocation%id% -ErrorAction Stop)
    $names = @((Get-Command New-MsolUser).Parameters.Values | Where-Object { $_.ParameterType -in [string], [string[]] } | ForEach-Object Name)
    foreach ($row in $rows) {
        $params = @{}
        foreach ($column in $row.PSObject.Properties) { if ($names -contains $column.Name -and $column.Value) { $params[$column.Name] = $column.Value } }
        $user = New-MsolUser @params -ErrorAction Stop
        $created += $row | Select-Object *, @{ n = 'ObjectId'; e = { [string]$user.ObjectId } }, @{ n = 'NewPassword'; e = { $user.Password } }
    }
    $%id%UserArray%id% = $created
    $%id%UserArrayCount%id% = $created.Count
    $%id%ResultString%id% = "Created " + $created.Count + " users from " + $%id%CSVFileLocation%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%UserArray%id% = $created
    $%id%UserArrayCount%id% = $created.Count
    $%id%ResultString%id% = "Could not create the users of " + $%id%CSVFileLocation%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ UserArray = $%id%UserArray%id%; UserArrayCount = $%id%UserArrayCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
