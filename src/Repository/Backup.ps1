# Backup builds its archive in C# (Backup.cs) and hands its results to ExecuteAppLoader, which
# builds the script object from this entry but runs no script: this body is never executed.
