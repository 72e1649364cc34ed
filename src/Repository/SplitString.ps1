# Splits StringToSplit at each occurrence of the text Separator and returns the pieces as Tokens.
try {
    $text = [string]$%id%StringToSplit%id%
    $separator = [string]$%id%Separator%id%
    if ($separator.Length -eq 0) { throw "The separator is empty." }
    $tokens = $text.Split([string[]]@($separator), [System.StringSplitOptions]::None)
    $%id%Tokens%id% = [object[]]$tokens
    $msg = "Split the text into " + $tokens.Count + " tokens"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not split the text: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
