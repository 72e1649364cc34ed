/*
 * Maps remote activity category names to RemoteCategory flags and holds the combination of all
 * four flags.
 */
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// RemoteCategoryTracker.setCategories ORs the flag it looks up here into its running total, so
    /// the six Office365 names all set the same bit. A name missing from this table makes that
    /// indexer lookup throw KeyNotFoundException.
    /// </summary>
    public static class RemoteCategoryTable
    {
        // initialize table
        public static readonly Dictionary<string, RemoteCategory> CATEGORY_TABLE = new Dictionary<string, RemoteCategory> {
            {"Office365_Distribution_Groups", RemoteCategory.Office365},
            {"Office365_Mailbox", RemoteCategory.Office365},
            {"Office365_Password_Policy_and_License", RemoteCategory.Office365},
            {"Office365_Security_Roles_and_Groups", RemoteCategory.Office365},
            {"Office365_User", RemoteCategory.Office365},
            {"Office365_User_Permissions", RemoteCategory.Office365},
            {"SSH", RemoteCategory.SSH},
            {"WakeOnLan", RemoteCategory.WOL},
            {"Telnet", RemoteCategory.TELNET}
        };
        public static readonly RemoteCategory AllCategories = RemoteCategory.Office365 | RemoteCategory.SSH | RemoteCategory.WOL | RemoteCategory.TELNET;
    }
}
