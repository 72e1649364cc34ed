# Not run: SearchGoogle starts powershell.exe with a command that opens the Google search for
# SearchFor in the default browser (Shell.Application), in the logged-on user's session when the
# agent runs as SYSTEM (ApplicationLoader), in its C# (SearchGoogle.cs), and reports Result and
# ResultString through ExecuteAppLoader, which builds this script from the catalogue without
# running it. Windows only.
