# Applies Operation to Number0 and Number1 and returns NumberResult. Operations: add, subtract,
# multiply, divide, modulus, power (or + - * / % ^).
try {
    $a = [double]$%id%Number0%id%
    $b = [double]$%id%Number1%id%
    $op = ([string]$%id%Operation%id%).Trim().ToLowerInvariant()
    if ($op -eq 'add' -or $op -eq '+') { $r = $a + $b }
    elseif ($op -eq 'subtract' -or $op -eq '-') { $r = $a - $b }
    elseif ($op -eq 'multiply' -or $op -eq '*') { $r = $a * $b }
    elseif ($op -eq 'divide' -or $op -eq '/') {
        if ($b -eq 0) { throw "Cannot divide by zero." }
        $r = $a / $b
    }
    elseif ($op -eq 'modulus' -or $op -eq '%') {
        if ($b -eq 0) { throw "Cannot divide by zero." }
        $r = $a % $b
    }
    elseif ($op -eq 'power' -or $op -eq '^') { $r = [System.Math]::Pow($a, $b) }
    else { throw "Unknown operation '$op'." }
    $%id%NumberResult%id% = $r
    $msg = "$a $op $b = $r"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not compute " + $%id%Number0%id% + " " + $%id%Operation%id% + " " + $%id%Number1%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
