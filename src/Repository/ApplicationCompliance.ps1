# Not run: ApplicationCompliance loads its rule set (ApplicationRules: a set id or the set's XML;
# the stored set, else the server's), checks each entry against the installed programs in the
# registry, runs the entry's policy and uninstalls the program (WMI, else its uninstall string) in
# its C# (ApplicationCompliance.cs, ApplicationUtil.cs), and publishes Result and GVEvents through
# ExecuteAppLoader, which builds this script from the catalogue without running it. Windows only.
