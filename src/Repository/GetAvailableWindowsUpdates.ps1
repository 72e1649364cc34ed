# The updates the update service offers this computer and that are not installed yet
# (Get-WindowsUpdate of the PSWindowsUpdate module): title, description, product,
# classification, MSRC severity and KB article.
class UpdateItem {
    [string]$Title; [string]$Description; [string]$Product; [string]$Classification; [string]$MsrcSeverity; [string]$KBArticle
    [string] ToString() { return ($this.KBArticle + ' ' + $this.Title).Trim() }
}
try {
    $updates = @(Get-WindowsUpdate -ErrorAction Stop | ForEach-Object {
        $categories = @($_.Categories)
        [UpdateItem]@{
            Title = $_.Title; Description = $_.Description; MsrcSeverity = $_.MsrcSeverity
            Product = (@($categories | Where-Object { $_.Type -eq 'Product' } | ForEach-Object { $_.Name }) -join ', ')
            Classification = (@($categories | Where-Object { $_.Type -eq 'UpdateClassification' } | ForEach-Object { $_.Name }) -join ', ')
            KBArticle = $(if ($_.KB) { $_.KB } elseif (@($_.KBArticleIDs).Count) { 'KB' + @($_.KBArticleIDs)[0] })
        }
    })
    $%id%Updates%id% = $updates
    $msg = 'Found ' + $updates.Count + ' available updates'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not search for updates: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
