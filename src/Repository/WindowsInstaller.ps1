# Not run: WindowsInstaller builds the msiexec.exe command line in its C# (WindowsInstaller.cs) from
# MsiPath and its switches, starts msiexec.exe and waits for it, and reports Result and
# ResultString through ExecuteAppLoader, which builds this script from the catalogue without
# running it.
