# Not run: LocalGroupExists looks the group up through WMI (Win32_Group) in its C# and publishes
# Result and Conditional itself through ExecuteAppLoader, which builds this script from the
# catalogue without running it. Windows only.
