# The USB devices of this computer: the Plug and Play devices whose id starts with USB
# (Win32_PnPEntity, Get-CimInstance).
class UsbDevice {
    [string]$Name; [string]$Manufacturer; [string]$DeviceID; [string]$Description; [string]$Service; [string]$Status
    [string] ToString() { return ($this.Name + ' ' + $this.DeviceID).Trim() }
}
try {
    $devices = @(Get-CimInstance -ClassName Win32_PnPEntity -Filter "PNPDeviceID LIKE 'USB%'" -ErrorAction Stop | ForEach-Object {
        [UsbDevice]@{ Name = $_.Name; Manufacturer = $_.Manufacturer; DeviceID = $_.DeviceID; Description = $_.Description; Service = $_.Service; Status = $_.Status }
    })
    $%id%USBDevicesInfo%id% = $devices
    $msg = 'Found ' + $devices.Count + ' USB devices'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not list the USB devices: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
