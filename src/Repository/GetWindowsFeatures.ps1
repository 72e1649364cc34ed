# The features (not roles) of this server and their install state (Get-WindowsFeature of the
# ServerManager module).
class FeatureItem {
    [string]$Name; [string]$State
    [string] ToString() { return $this.Name + ' (' + $this.State + ')' }
}
try {
    $features = @(Get-WindowsFeature -ErrorAction Stop | Where-Object { $_.FeatureType -eq 'Feature' } | ForEach-Object {
        [FeatureItem]@{ Name = $_.Name; State = [string]$_.InstallState }
    })
    $%id%AvailableFeatures%id% = $features
    $msg = 'Found ' + $features.Count + ' features, ' + @($features | Where-Object { $_.State -eq 'Installed' }).Count + ' installed'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not list the Windows features: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
