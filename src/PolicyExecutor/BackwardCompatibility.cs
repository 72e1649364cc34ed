namespace PolicyExecutor
{
    public static class BackwardCompatibility
    {
        public static class PolicyConverter
        {
            /// <summary>
            /// True when a policy saved before version 1.6 still holds objects of the older
            /// designer assembly (clr-namespace:...;assembly=AutomationManager, the DesignerHost
            /// namespaces), which have to be upgraded before the policy can run.
            /// </summary>
            public static bool ContainsVersion16UpgradeObjects(string policyXaml)
            {
                return policyXaml != null
                    && (policyXaml.Contains(";assembly=AutomationManager") || policyXaml.Contains("clr-namespace:DesignerHost."));
            }
        }
    }
}
