using System;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// The activities of each remote category, keyed by the category names of RemoteCategoryTable;
    /// each category maps an activity class name to its type. RemoteCategoryConstraint looks a type
    /// up here to find its category.
    /// </summary>
    public static class ActivityCategoryDictionary
    {
        public static readonly Dictionary<string, Dictionary<string, Type>> ACTIVITIES = new Dictionary<string, Dictionary<string, Type>>
        {
            {
                "Office365_Distribution_Groups", new Dictionary<string, Type>
                {
                    { "Office365DistributionGroupAdd", typeof(Office365DistributionGroupAdd) },
                    { "Office365DistributionGroupExists", typeof(Office365DistributionGroupExists) },
                    { "Office365DistributionGroupGetGroupInformation", typeof(Office365DistributionGroupGetGroupInformation) },
                    { "Office365DistributionGroupGetMembers", typeof(Office365DistributionGroupGetMembers) },
                    { "Office365DistributionGroupIsUserMember", typeof(Office365DistributionGroupIsUserMember) },
                    { "Office365DistributionGroupListAllGroups", typeof(Office365DistributionGroupListAllGroups) },
                    { "Office365DistributionGroupMemberAdd", typeof(Office365DistributionGroupMemberAdd) },
                    { "Office365DistributionGroupMemberRemove", typeof(Office365DistributionGroupMemberRemove) },
                    { "Office365DistributionGroupModify", typeof(Office365DistributionGroupModify) },
                    { "Office365DistributionGroupRemove", typeof(Office365DistributionGroupRemove) },
                    { "Office365DistributionGroupsGetInformation", typeof(Office365DistributionGroupsGetInformation) }
                }
            },
            {
                "Office365_Mailbox", new Dictionary<string, Type>
                {
                    { "CollectOffice365ExchangeMailboxes", typeof(CollectOffice365ExchangeMailboxes) },
                    { "DisableMailboxForwarding", typeof(DisableMailboxForwarding) },
                    { "EnableMailboxForwarding", typeof(EnableMailboxForwarding) },
                    { "IsMailboxForwardedOffice365", typeof(IsMailboxForwardedOffice365) },
                    { "MailboxCreateSharedorRoom", typeof(MailboxCreateSharedorRoom) },
                    { "MailboxDelete", typeof(MailboxDelete) },
                    { "MailboxesGetInformation", typeof(MailboxesGetInformation) },
                    { "MailboxExists", typeof(MailboxExists) },
                    { "MailboxGetDeleted", typeof(MailboxGetDeleted) },
                    { "MailboxGetStatistics", typeof(MailboxGetStatistics) },
                    { "MailboxListAllMailboxes", typeof(MailboxListAllMailboxes) },
                    { "MailboxListAllMailboxStatistics", typeof(MailboxListAllMailboxStatistics) },
                    { "Office365GetMailboxFolderStatistics", typeof(Office365GetMailboxFolderStatistics) },
                    { "Office365GetUserLogonStatistics", typeof(Office365GetUserLogonStatistics) }
                }
            },
            {
                "Office365_Password_Policy_and_License", new Dictionary<string, Type>
                {
                    { "Office365DomainGetPasswordPolicy", typeof(Office365DomainGetPasswordPolicy) },
                    { "Office365GetUserAccountSKU", typeof(Office365GetUserAccountSKU) },
                    { "Office365UserResetPassword", typeof(Office365UserResetPassword) },
                    { "UserAssignLicense", typeof(UserAssignLicense) },
                    { "UserSetStrongPasswordSettings", typeof(UserSetStrongPasswordSettings) }
                }
            },
            {
                "Office365_Security_Roles_and_Groups", new Dictionary<string, Type>
                {
                    { "AdministratorRoleGetMembers", typeof(AdministratorRoleGetMembers) },
                    { "Office365AddSecurityGroupMember", typeof(Office365AddSecurityGroupMember) },
                    { "Office365GetRoleGroup", typeof(Office365GetRoleGroup) },
                    { "Office365GetSecurityGroupMembers", typeof(Office365GetSecurityGroupMembers) },
                    { "Office365RoleGroupExists", typeof(Office365RoleGroupExists) },
                    { "Office365RoleGroupListAllGroups", typeof(Office365RoleGroupListAllGroups) },
                    { "Office365SecurityGroupExists", typeof(Office365SecurityGroupExists) },
                    { "Office365SecurityGroupIsUserMember", typeof(Office365SecurityGroupIsUserMember) },
                    { "Office365SecurityGroupMemberInformation", typeof(Office365SecurityGroupMemberInformation) },
                    { "Office365SecurityRoleListAllRoles", typeof(Office365SecurityRoleListAllRoles) },
                    { "Office365UserHasSecurityRole", typeof(Office365UserHasSecurityRole) }
                }
            },
            {
                "Office365_User", new Dictionary<string, Type>
                {
                    { "CollectOffice365ActiveDirectory", typeof(CollectOffice365ActiveDirectory) },
                    { "ConnectToOffice365Server", typeof(ConnectToOffice365Server) },
                    { "UserCreate", typeof(UserCreate) },
                    { "UserDelete", typeof(UserDelete) },
                    { "UserExists", typeof(UserExists) },
                    { "UserGetInformation", typeof(UserGetInformation) },
                    { "UserListAllUserInformation", typeof(UserListAllUserInformation) },
                    { "UserListImportfromCSV", typeof(UserListImportfromCSV) },
                    { "UserModification", typeof(UserModification) },
                    { "UserRestoreDeletedUser", typeof(UserRestoreDeletedUser) },
                    { "UsersGetDeleted", typeof(UsersGetDeleted) },
                    { "UsersIsUserDeleted", typeof(UsersIsUserDeleted) }
                }
            },
            {
                "Office365_User_Permissions", new Dictionary<string, Type>
                {
                    { "UserAddPermissionstoothermailbox", typeof(UserAddPermissionstoothermailbox) },
                    { "UserPermissionAddCalendarPermission", typeof(UserPermissionAddCalendarPermission) },
                    { "UserPermissionAddMailboxFolderPermission", typeof(UserPermissionAddMailboxFolderPermission) },
                    { "UserPermissionAddSendAsPermission", typeof(UserPermissionAddSendAsPermission) },
                    { "UserPermissionGetExplicitPermissions", typeof(UserPermissionGetExplicitPermissions) },
                    { "UserPermissionGetMailboxFolderPermissions", typeof(UserPermissionGetMailboxFolderPermissions) },
                    { "UserPermissionGetMailboxRecipientPermission", typeof(UserPermissionGetMailboxRecipientPermission) },
                    { "UserPermissionRemoveMailboxFolderPermission", typeof(UserPermissionRemoveMailboxFolderPermission) },
                    { "UserPermissionRemoveSendAsPermission", typeof(UserPermissionRemoveSendAsPermission) },
                    { "UserPermissionsGetMailboxRecipientPermissions", typeof(UserPermissionsGetMailboxRecipientPermissions) },
                    { "UserRemovePermission", typeof(UserRemovePermission) }
                }
            },
            {
                "SSH", new Dictionary<string, Type>
                {
                    { "CloseConnection", typeof(CloseConnection) },
                    { "CommandSet", typeof(CommandSet) },
                    { "EnableCisco", typeof(EnableCisco) },
                    { "GetConnectionDetails", typeof(GetConnectionDetails) },
                    { "OpenSession", typeof(OpenSession) },
                    { "SendCommandsandReceiveResponse", typeof(SendCommandsandReceiveResponse) },
                    { "SetTerminalLength", typeof(SetTerminalLength) }
                }
            },
            {
                // No wake-on-LAN activity exists in this tree, so the category is empty.
                "WakeOnLan", new Dictionary<string, Type>
                {
                }
            },
            {
                "Telnet", new Dictionary<string, Type>
                {
                    { "TelnetCloseSession", typeof(TelnetCloseSession) },
                    { "TelnetCommandSet", typeof(TelnetCommandSet) },
                    { "TelnetEnableCisco", typeof(TelnetEnableCisco) },
                    { "TelnetGetConnectionDetails", typeof(TelnetGetConnectionDetails) },
                    { "TelnetOpenSession", typeof(TelnetOpenSession) },
                    { "TelnetSendCommandandReceiveResponse", typeof(TelnetSendCommandandReceiveResponse) },
                    { "TelnetSetTerminalLength", typeof(TelnetSetTerminalLength) }
                }
            }
        };
    }
}
