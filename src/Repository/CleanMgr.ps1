# CleanMgr does its job in C# (CleanMgr.cs): it writes the chosen categories to the StateFlags9999
# values of the registry's VolumeCaches handlers and starts cleanmgr.exe /sagerun:9999, then
# reports Result and Details through ExecuteAppLoader, which looks this entry up but runs no
# script. Windows only.
