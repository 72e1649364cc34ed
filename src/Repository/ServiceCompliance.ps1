# Not run: ServiceCompliance checks and starts the services of its rule set with ServiceController
# in its C# and publishes Result and GVEvents itself through ExecuteAppLoader, which builds this
# script from the catalogue without running it. Windows only.
