# Sends a mail from From to To (several addresses separated by , or ;) through the SMTP server
# Host on Port (25 when empty), logging in as User when the server offers it, with SSL when
# EnableSsl is set and with the file Attachment when one is named.
$message = $null
try {
    $message = New-Object System.Net.Mail.MailMessage
    $message.From = $%id%From%id%
    foreach ($address in ($%id%To%id% -split '[,;]' | Where-Object { $_.Trim() })) { $message.To.Add($address.Trim()) }
    $message.Subject = $%id%Subject%id%
    $message.Body = $%id%Body%id%
    if (-not [string]::IsNullOrWhiteSpace($%id%Attachment%id%)) {
        $message.Attachments.Add((New-Object System.Net.Mail.Attachment -ArgumentList $%id%Attachment%id%))
    }
    $port = 25
    if (-not [string]::IsNullOrWhiteSpace($%id%Port%id%)) { $port = [int][double]$%id%Port%id% }
    $client = New-Object System.Net.Mail.SmtpClient -ArgumentList $%id%Host%id%, $port
    $client.EnableSsl = ($%id%EnableSsl%id% -eq 'True')
    if (-not [string]::IsNullOrEmpty($%id%User%id%)) {
        $client.Credentials = New-Object System.Net.NetworkCredential -ArgumentList $%id%User%id%, $%id%Password%id%
    }
    try { $client.Send($message) } finally { $client.Dispose() }
    $msg = 'Sent ' + $%id%Subject%id% + ' to ' + $%id%To%id% + ' through ' + $%id%Host%id% + ':' + $port
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not send the mail to ' + $%id%To%id% + ': ' + $_.Exception.GetBaseException().Message
    Log(3, $msg)
    $%id%Result%id% = 1
} finally {
    if ($message) { $message.Dispose() }
}
