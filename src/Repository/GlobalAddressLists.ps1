# The names of the global address lists, read through the domain controller Computer when it is
# given. Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $params = @{}
    if ($%id%Computer%id%) { $params.DomainController = $%id%Computer%id% }
    $names = @(Get-GlobalAddressList @params -ErrorAction Stop | ForEach-Object { [string]$_.Name } | Sort-Object)
    $msg = "Found " + $names.Count + " global address lists"
    Log(2, $msg)
    @{ GlobalAddressListNames = $names; Result = 0 }
} catch {
    $msg = "Could not list the global address lists: " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
