# Not run: LocalServiceExists looks the service up through WMI (Win32_Service) in its C# and
# publishes Result and Conditional itself through ExecuteAppLoader, which builds this script
# from the catalogue without running it. Windows only.
