# Not run: LocalUserExists looks the account up through WMI (Win32_UserAccount) in its C# and
# publishes Result and Conditional itself through ExecuteAppLoader, which builds this script
# from the catalogue without running it. Windows only.
