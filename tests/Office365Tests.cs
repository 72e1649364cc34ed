using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The Office 365 activities (online directory and Exchange Online), run against the stand-in
    /// modules MSOnline and ExchangeOnlineManagement over one tenant, which each test seeds in its
    /// own folder (PEE_STANDIN_STATE). In a step, %F% stands for that folder.
    /// </summary>
    public class Office365Tests
    {
        // The administrator's password is a Password variable; the other passwords are texts, which a
        // Password argument takes as they are.
        private const string Variables =
            "<Variable x:TypeArguments=\"p:Password\" Name=\"Pwd\"><Variable.Default><Literal x:TypeArguments=\"p:Password\"><p:Password PasswordValue=\"Adm1n!Pass\" /></Literal></Variable.Default></Variable>"
            + "<Variable x:TypeArguments=\"x:String\" Name=\"BadPwd\" Default=\"guess\" /><Variable x:TypeArguments=\"x:String\" Name=\"NewPwd\" Default=\"N3w!Pass\" />"
            + "<Variable x:TypeArguments=\"x:Object\" Name=\"NoItem\" />";

        private const string Tenant = """
            {"Administrator":{"UserPrincipalName":"admin@contoso.com","Password":"Adm1n!Pass"},
             "Company":{"DisplayName":"Contoso","ObjectId":"c0000000-0000-0000-0000-000000000001"},
             "Domains":[{"Name":"contoso.com","Status":"Verified","Authentication":"Managed","IsDefault":true,"ValidityPeriod":90,"NotificationDays":14},
                        {"Name":"fabrikam.com","Status":"Verified","Authentication":"Managed","IsDefault":false,"ValidityPeriod":60,"NotificationDays":7}],
             "AccountSkus":[{"AccountSkuId":"contoso:ENTERPRISEPACK","ActiveUnits":25},{"AccountSkuId":"contoso:EMS","ActiveUnits":10}],
             "Users":[
              {"UserPrincipalName":"admin@contoso.com","DisplayName":"Admin","ObjectId":"00000000-0000-0000-0000-00000000ad01","Licenses":[]},
              {"UserPrincipalName":"ann@contoso.com","DisplayName":"Ann Lee","FirstName":"Ann","LastName":"Lee","Title":"Sales Manager","Department":"Sales",
               "City":"Seattle","Country":"United States","UsageLocation":"US","ObjectId":"00000000-0000-0000-0000-0000000000a1","Licenses":["contoso:ENTERPRISEPACK"],
               "Password":"Ann!Pass1","ForceChangePassword":false,"PasswordNeverExpires":false,"StrongPasswordRequired":true},
              {"UserPrincipalName":"bob@contoso.com","DisplayName":"Bob Jones","FirstName":"Bob","LastName":"Jones","Title":"Clerk","Department":"Sales","City":"Paris",
               "UsageLocation":null,"ObjectId":"00000000-0000-0000-0000-0000000000b1","Licenses":[],"Password":"Bob!Pass1","ForceChangePassword":true,
               "PasswordNeverExpires":false,"StrongPasswordRequired":true,"SoftDeletionTimestamp":null},
              {"UserPrincipalName":"eve@fabrikam.com","DisplayName":"Eve Hill","ObjectId":"00000000-0000-0000-0000-0000000000e1","Licenses":[],"StrongPasswordRequired":true},
              {"UserPrincipalName":"old@contoso.com","DisplayName":"Old User","ObjectId":"00000000-0000-0000-0000-0000000000d1","Licenses":[],"SoftDeletionTimestamp":"2024-03-01T10:00:00Z"}],
             "Groups":[
              {"DisplayName":"Sales","GroupType":"Security","ObjectId":"00000000-0000-0000-0000-0000000000f1","Members":["00000000-0000-0000-0000-0000000000a1","00000000-0000-0000-0000-0000000000f2"]},
              {"DisplayName":"Sales Leads","GroupType":"Security","ObjectId":"00000000-0000-0000-0000-0000000000f2","Members":["00000000-0000-0000-0000-0000000000b1"]},
              {"DisplayName":"All Staff","GroupType":"DistributionList","ObjectId":"00000000-0000-0000-0000-0000000000f3","Members":[]}],
             "Roles":[
              {"Name":"Company Administrator","Description":"Can manage all aspects of the tenant.","ObjectId":"00000000-0000-0000-0000-0000000000c1","Members":["00000000-0000-0000-0000-00000000ad01"]},
              {"Name":"User Account Administrator","Description":"Can manage users and groups.","ObjectId":"00000000-0000-0000-0000-0000000000c2","Members":["00000000-0000-0000-0000-0000000000a1"]},
              {"Name":"Helpdesk Administrator","Description":"Can reset passwords.","ObjectId":"00000000-0000-0000-0000-0000000000c3","Members":[]}],
             "Organization":{"Name":"contoso.onmicrosoft.com","Guid":"0e000000-0000-0000-0000-000000000001"},
             "Mailboxes":[
              {"Name":"ann","Alias":"ann","DisplayName":"Ann Lee","PrimarySmtpAddress":"ann@contoso.com","UserPrincipalName":"ann@contoso.com","RecipientTypeDetails":"UserMailbox",
               "Guid":"00000000-0000-0000-0000-00000000aa01","ExchangeGuid":"00000000-0000-0000-0000-00000000aa02","Database":"NAMPR01DG001-db042","ServerName":"NAMPR01MB0001",
               "WhenCreated":"2023-05-01T08:00:00Z","ForwardingSmtpAddress":"ann.lee@outlook.com","DeliverToMailboxAndForward":true,
               "Folders":[{"Name":"Inbox","FolderPath":"/Inbox","FolderType":"Inbox","ItemsInFolder":12,"FolderSize":40960,"Permissions":[]},
                 {"Name":"Projects","FolderPath":"/Inbox/Projects","FolderType":"User Created","ItemsInFolder":3,"FolderSize":10240,"Permissions":[]},
                 {"Name":"Calendar","FolderPath":"/Calendar","FolderType":"Calendar","ItemsInFolder":5,"FolderSize":2048,
                  "Permissions":[{"User":"Default","AccessRights":["AvailabilityOnly"]},{"User":"Anonymous","AccessRights":["None"]}]},
                 {"Name":"Deletions","FolderPath":"/Recoverable Items/Deletions","FolderType":"RecoverableItemsDeletions","ItemsInFolder":4,"FolderSize":8192}],
               "Permissions":[{"User":"NT AUTHORITY\\SELF","AccessRights":["FullAccess","ReadPermission"],"IsInherited":false},{"User":"bob@contoso.com","AccessRights":["FullAccess"],"IsInherited":false}],
               "RecipientPermissions":[{"Trustee":"NT AUTHORITY\\SELF","AccessRights":["SendAs"]},{"Trustee":"bob@contoso.com","AccessRights":["SendAs"]}],
               "Logons":[{"UserName":"Ann Lee","ClientName":"ANN-PC","ClientIPAddress":"10.1.2.3","ClientMode":"Cached","AdapterSpeed":1000000,"TotalOperationCount":120,
                  "LogonTime":"2024-04-02T09:00:00Z"},{"UserName":"Ann Lee","ClientName":"ANN-PHONE","ClientIPAddress":"10.9.9.9","LogonTime":"2024-03-30T07:00:00Z"}]},
              {"Name":"bob","Alias":"bob","DisplayName":"Bob Jones","PrimarySmtpAddress":"bob@contoso.com","UserPrincipalName":"bob@contoso.com","RecipientTypeDetails":"UserMailbox",
               "Guid":"00000000-0000-0000-0000-00000000bb01","ExchangeGuid":"00000000-0000-0000-0000-00000000bb02","WhenSoftDeleted":null,
               "Folders":[{"Name":"Inbox","FolderPath":"/Inbox","FolderType":"Inbox","ItemsInFolder":2,"FolderSize":1024},
                 {"Name":"Calendar","FolderPath":"/Calendar","FolderType":"Calendar","ItemsInFolder":0,"FolderSize":0,"Permissions":[{"User":"Default","AccessRights":["AvailabilityOnly"]},
                  {"User":"Anonymous","AccessRights":["None"]},{"User":"Ann Lee","SmtpAddress":"ann@contoso.com","AccessRights":["Reviewer"]}]}],
               "Permissions":[{"User":"NT AUTHORITY\\SELF","AccessRights":["FullAccess","ReadPermission"],"IsInherited":false}],
               "RecipientPermissions":[{"Trustee":"NT AUTHORITY\\SELF","AccessRights":["SendAs"]}]},
              {"Name":"old","Alias":"old","DisplayName":"Old User","PrimarySmtpAddress":"old@contoso.com","UserPrincipalName":"old@contoso.com","RecipientTypeDetails":"UserMailbox",
               "Guid":"00000000-0000-0000-0000-00000000dd01","ExchangeGuid":"00000000-0000-0000-0000-00000000dd02","WhenSoftDeleted":"2024-03-01T10:00:00Z"}],
             "DistributionGroups":[
              {"Name":"Sales Team","Alias":"salesteam","DisplayName":"Sales Team","PrimarySmtpAddress":"salesteam@contoso.com","ManagedBy":["ann"],"Members":["ann@contoso.com"],
               "CustomAttribute1":"EMEA","Guid":"00000000-0000-0000-0000-000000005e01"},
              {"Name":"Marketing","Alias":"marketing","DisplayName":"Marketing","PrimarySmtpAddress":"marketing@contoso.com","ManagedBy":["ann"],
               "Members":["bob@contoso.com","salesteam@contoso.com"],"EmailAddresses":[],"MemberJoinRestriction":"Open","HiddenFromAddressListsEnabled":false,"Guid":"00000000-0000-0000-0000-000000005e02"}],
             "RoleGroups":[
              {"Name":"Organization Management","Description":"Manages the Exchange organization.","Members":["admin"],"Roles":["Mail Recipients","Role Management"],
               "RoleGroupType":"Standard","WhenCreated":"2023-01-10T12:00:00Z","Guid":"00000000-0000-0000-0000-000000006a01"},
              {"Name":"Help Desk","Description":"Help desk staff","Members":["ann"],"Roles":["Reset Password"],"Guid":"00000000-0000-0000-0000-000000006a02"}]}
            """;

        private const string Csv = "UserPrincipalName,DisplayName,FirstName,LastName,UsageLocation,Password\n"
            + "dan@contoso.com,Dan Park,Dan,Park,US,Dan!Pass1\nfay@fabrikam.com,Fay Wong,Fay,Wong,CA,\n";

        private const string TenantFile = "office365/tenant.json";

        private static string Seed()
        {
            string folder = PolicyRunner.TempFolder();
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            Directory.CreateDirectory(Path.Combine(folder, "office365"));
            File.WriteAllText(Path.Combine(folder, TenantFile), Tenant);
            File.WriteAllText(Path.Combine(folder, "users.csv"), Csv);
            return folder;
        }

        /// <summary>
        /// The activity's element, signed in with the password given (unless the inputs give
        /// SOffice365AdminPassword themselves): inputs are "Name=Value"
        /// pairs separated by '|'. Each goes in as an argument element with a null linked item
        /// and its _DisplayArg, a Password when the value is a [..Pwd] variable; a name starting
        /// with '!' goes in as a plain attribute.
        /// </summary>
        private static string Step(string type, string inputs, string password = "[Pwd]")
        {
            var attributes = new StringBuilder();
            var elements = new StringBuilder();
            if (!inputs.Contains("SOffice365AdminPassword="))
                inputs = "SOffice365AdminPassword=" + password + "|" + inputs;
            foreach (string pair in ("SOffice365AdminUsername=admin@contoso.com|" + inputs).Split('|', StringSplitOptions.RemoveEmptyEntries))
            {
                string name = pair.Substring(0, pair.IndexOf('=')), value = SecurityElement.Escape(pair.Substring(pair.IndexOf('=') + 1));
                if (name[0] == '!')
                {
                    attributes.Append($" {name.Substring(1)}=\"{value}\"");
                    continue;
                }
                attributes.Append($" {name}_DisplayArg=\"{value}\"");
                elements.Append($"<p:{type}.{name}><InArgument x:TypeArguments=\"{(value.EndsWith("Pwd]") ? "p:Password" : "x:String")}\">{value}</InArgument></p:{type}.{name}>"
                    + $"<p:{type}.{name}_Item><InArgument x:TypeArguments=\"x:Object\">[NoItem]</InArgument></p:{type}.{name}_Item>");
            }
            return $"<p:{type} TypeName=\"{type}\"{attributes}>{elements}</p:{type}>";
        }

        /// <summary>
        /// Runs the step in a policy of its own; checks that it succeeded, that the output holds
        /// expected and that the tenant file (JSON compacted) holds each check, or does not hold it
        /// when the check starts with '!'.
        /// </summary>
        private static string RunStep(string type, string inputs, string expected, string[] checks)
        {
            string folder = Seed();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, Variables, Step(type, inputs.Replace("%F%", folder))));

            Assert.True(exit == 0, output);
            if (expected != null)
                Assert.Contains(expected, output);
            string tenant = JsonSerializer.Serialize(JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, TenantFile))).RootElement,
                new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            foreach (string check in checks)
            {
                if (check[0] == '!')
                    Assert.DoesNotContain(check.Substring(1), tenant);
                else
                    Assert.Contains(check, tenant);
            }
            return output;
        }

        [Theory]
        [InlineData("ConnectToOffice365Server", "SOffice365AdminPassword=Adm1n!Pass", "Connect To Office365 Server = Success")]
        [InlineData("AdministratorRoleGetMembers", "RoleName=User Account Administrator",
            "RoleMembers: @{DisplayName=Ann Lee; EmailAddress=ann@contoso.com; RoleMemberType=User; IsLicensed=True; ObjectId=00000000-0000-0000-0000-0000000000a1}\n   RoleMembersCount: 1\n")]
        [InlineData("Office365SecurityRoleListAllRoles", "", "SecurityRolesCount: 3\n")]
        [InlineData("Office365UserHasSecurityRole", "RoleName=User Account Administrator|EmailAddress=ann@contoso.com", "Conditional: True\n")]
        [InlineData("Office365DomainGetPasswordPolicy", "DomainName=fabrikam.com", "NotificationDays: 7\n   ValidityPeriod: 60\n")]
        [InlineData("Office365GetUserAccountSKU", "",
            "AccountSKU: @{AccountSkuId=contoso:ENTERPRISEPACK; SkuPartNumber=ENTERPRISEPACK; ActiveUnits=25; ConsumedUnits=1; WarningUnits=0; SuspendedUnits=0; LockedOutUnits=0}, @{AccountSkuId=contoso:EMS;")]
        [InlineData("Office365SecurityGroupExists", "GroupName=Sales Leads", "Conditional: True\n")]
        [InlineData("Office365GetSecurityGroupMembers", "GroupName=Sales",
            "GroupMembers: @{DisplayName=Ann Lee; EmailAddress=ann@contoso.com; GroupMemberType=User; IsLicensed=True; ObjectId=00000000-0000-0000-0000-0000000000a1}, @{DisplayName=Sales Leads; EmailAddress=; GroupMemberType=Group;")]
        [InlineData("Office365SecurityGroupIsUserMember", "GroupName=Sales Leads|Emailaddress=bob@contoso.com", "Conditional: True\n")]
        [InlineData("Office365SecurityGroupMemberInformation", "GroupName=Sales|Emailaddress=ann@contoso.com",
            "MemberDisplayedName: Ann Lee\n   UserEmailAddress: ann@contoso.com\n   GroupMemberType: User\n   IsLicensed: True\n")]
        [InlineData("Office365AddSecurityGroupMember", "GroupName=Sales Leads|SEmailAddress=ann@contoso.com", null,
            "\"ObjectId\":\"00000000-0000-0000-0000-0000000000f2\",\"Members\":[\"00000000-0000-0000-0000-0000000000b1\",\"00000000-0000-0000-0000-0000000000a1\"]")]
        [InlineData("UserExists", "EmailAddress=eve@fabrikam.com", "Conditional: True\n")]
        [InlineData("UserGetInformation", "EmailAddress=ann@contoso.com", "Licenses: contoso:ENTERPRISEPACK\n")]
        [InlineData("UserListAllUserInformation", "DomainName=fabrikam.com", "UserInformation: @{DisplayName=Eve Hill; UserPrincipalName=eve@fabrikam.com;")]
        [InlineData("UserCreate", "UserEmailAddress=carol@contoso.com|Password=[NewPwd]|FirstName=Carol|LastName=King|City=Oslo|!ForceChangePassword=True|!PasswordNeverExpires=False|!StrongPasswordRequired=True",
            null, "\"Password\":\"N3w!Pass\",\"ForceChangePassword\":true", "\"DisplayName\":\"Carol King\",\"FirstName\":\"Carol\",\"LastName\":\"King\",\"City\":\"Oslo\"")]
        [InlineData("UserModification", "UserEmailAddress=bob@contoso.com|Title=Director|City=Lyon|!PasswordNeverExpires=True|!StrongPasswordRequired=False",
            null, "\"Title\":\"Director\",\"Department\":\"Sales\",\"City\":\"Lyon\"", "\"PasswordNeverExpires\":true,\"StrongPasswordRequired\":false")]
        [InlineData("Office365UserResetPassword", "EmailAddress=bob@contoso.com|NewPassword=[NewPwd]|!ForcePassword=False", null, "\"Password\":\"N3w!Pass\",\"ForceChangePassword\":false")]
        [InlineData("UserAssignLicense", "EmailAddress=bob@contoso.com|AccountSKU=contoso:EMS|UsageLocation=FR", null, "\"UsageLocation\":\"FR\"", "\"Licenses\":[\"contoso:EMS\"]")]
        [InlineData("UserSetStrongPasswordSettings", "!SingleUserOrAll=All|!StrongPasswordTrueorFalse=False|SEmailAddress=", null, "!\"StrongPasswordRequired\":true")]
        [InlineData("UserDelete", "EmailAddress=bob@contoso.com", null, "!\"SoftDeletionTimestamp\":null")]
        [InlineData("UsersGetDeleted", "!ONEORALLDELETEDUSERS=All|EmailAddress=", "DeletedUsers: @{DisplayName=Old User; UserPrincipalName=old@contoso.com;")]
        [InlineData("UsersIsUserDeleted", "EmailAddress=old@contoso.com", "Conditional: True\n")]
        [InlineData("UserRestoreDeletedUser", "EmailAddress=old@contoso.com|NewEmailAddress=back@contoso.com", null,
            "\"UserPrincipalName\":\"back@contoso.com\",\"DisplayName\":\"Old User\",\"ObjectId\":\"00000000-0000-0000-0000-0000000000d1\",\"Licenses\":[],\"SoftDeletionTimestamp\":null")]
        [InlineData("UserListImportfromCSV", "CSVFileLocation=%F%/users.csv", "UserArrayCount: 2\n",
            "\"UserPrincipalName\":\"dan@contoso.com\"", "\"UserPrincipalName\":\"fay@fabrikam.com\"")]
        public void DirectoryStep(string type, string inputs, string expected, params string[] checks)
        {
            RunStep(type, inputs, expected, checks);
        }

        [Theory]
        [InlineData("MailboxListAllMailboxes", "",
            "MailboxData: @{Name=ann; DisplayName=Ann Lee; Alias=ann; PrimarySmtpAddress=ann@contoso.com; RecipientTypeDetails=UserMailbox; WhenCreated=05/01/2023 08:00:00}, @{Name=bob;")]
        [InlineData("MailboxExists", "EmailAddress=bob@contoso.com", "Conditional: True\n")]
        [InlineData("MailboxesGetInformation", "EmailAddress=ann@contoso.com", "ProhibitSendQuota: 49.5 GB (53,150,220,288 bytes)\n")]
        [InlineData("MailboxGetStatistics", "EmailAddress=Ann Lee", "DeletedItemCount: 4\n")]
        [InlineData("MailboxListAllMailboxStatistics", "",
            "MailboxStats: @{DisplayName=Ann Lee; ItemCount=20; TotalItemSize=52 KB (53,248 bytes); DeletedItemCount=4; TotalDeletedItemSize=8 KB (8,192 bytes); LastLogonTime=; StorageLimitStatus=BelowLimit}, @{DisplayName=Bob Jones; ItemCount=2;")]
        [InlineData("Office365GetMailboxFolderStatistics", "EmailAddress=ann@contoso.com|Folder=Inbox|!GETFORALLFOLDERSORONEFOLDER=False",
            "FOLDERSTATS: @{Name=Inbox; FolderPath=/Inbox; FolderType=Inbox; ItemsInFolder=12; FolderSize=40 KB (40,960 bytes); ItemsInFolderAndSubfolders=15; FolderAndSubfolderSize=50 KB (51,200 bytes)}\n   FOLDERCOUNT: 1\n")]
        [InlineData("Office365GetUserLogonStatistics", "EmailAddress=ann@contoso.com", "ClientName: ANN-PC\n")]
        [InlineData("MailboxCreateSharedorRoom", "Name=Room 1|Alias=room1|!SharedOrRoom=Room", null,
            "\"Name\":\"Room 1\",\"Alias\":\"room1\",\"DisplayName\":\"Room 1\",\"PrimarySmtpAddress\":\"room1@contoso.com\",\"UserPrincipalName\":\"room1@contoso.com\",\"RecipientTypeDetails\":\"RoomMailbox\"")]
        [InlineData("MailboxDelete", "EmailAddress=bob@contoso.com", null, "!\"WhenSoftDeleted\":null", "!\"SoftDeletionTimestamp\":null")]
        [InlineData("MailboxGetDeleted", "!ONEORALLMAILBOX=One|EmailAddress=old@contoso.com",
            "DeletedMailboxes: @{Name=old; DisplayName=Old User; PrimarySmtpAddress=old@contoso.com; RecipientTypeDetails=UserMailbox; WhenSoftDeleted=03/01/2024 10:00:00}\n")]
        [InlineData("IsMailboxForwardedOffice365", "EmailOfMailbox=ann@contoso.com",
            "IsMailboxForwarded: True\n   ForwardedAddresses: ann.lee@outlook.com\n   DeliverToMailboxAndForward: True\n")]
        [InlineData("EnableMailboxForwarding", "EmailOfMailbox=bob@contoso.com|EmailToFwdTo=bob@fabrikam.com|!FwdAndDeliver=False", null,
            "\"ForwardingSmtpAddress\":\"bob@fabrikam.com\",\"DeliverToMailboxAndForward\":false")]
        [InlineData("DisableMailboxForwarding", "EmailOfMailbox=ann@contoso.com", null, "\"ForwardingSmtpAddress\":null,\"DeliverToMailboxAndForward\":false")]
        [InlineData("UserAddPermissionstoothermailbox", "!PermissionType=FullAccess|EmailOfMailbox=bob@contoso.com|EmailOfUserWhoNeedsAccess=ann@contoso.com", null,
            "{\"User\":\"ann@contoso.com\",\"AccessRights\":[\"FullAccess\"],\"IsInherited\":false,\"Deny\":false,\"InheritanceType\":\"All\"}")]
        [InlineData("UserRemovePermission", "!PermissionType=FullAccess|EmailOfMailbox=ann@contoso.com|EmailOfUserWhoNeedsAccess=bob@contoso.com", null, "!{\"User\":\"bob@contoso.com\"")]
        [InlineData("UserPermissionGetExplicitPermissions", "!ACCESSTOASPECIFICMAILBOXORALL=Oneuserallmailboxesanyrole|AccessRole=|EmailAddress=bob@contoso.com|Mailboxtocheck=",
            "Permission: @{Identity=ann; User=bob@contoso.com; AccessRights=FullAccess; Deny=False}\n   PermissionRecordCount: 1\n")]
        [InlineData("UserPermissionAddCalendarPermission", "EmailOfMailbox=ann@contoso.com|FolderPath=Calendar|EmailOfUserWhoNeedsAccess=bob@contoso.com|!AccessRightsName=Reviewer", null,
            "{\"User\":\"Anonymous\",\"AccessRights\":[\"None\"]},{\"User\":\"Bob Jones\",\"SmtpAddress\":\"bob@contoso.com\",\"AccessRights\":[\"Reviewer\"]}")]
        [InlineData("UserPermissionAddMailboxFolderPermission", "EmailOfMailbox=ann@contoso.com|FolderPath=Inbox\\Projects|EmailOfUserWhoNeedsAccess=bob@contoso.com|!AccessRightsName=PublishingEditor", null,
            "\"FolderSize\":10240,\"Permissions\":[{\"User\":\"Bob Jones\",\"SmtpAddress\":\"bob@contoso.com\",\"AccessRights\":[\"PublishingEditor\"]}]")]
        [InlineData("UserPermissionGetMailboxFolderPermissions", "!SHOWPERMISSIONFORASPECIFICUSERORALL=All|EmailOfMailbox=bob@contoso.com|FolderPath=Calendar|EmailOfUserWhoNeedsAccess=|AccessRightsName=",
            "Permissions: @{FolderName=Calendar; User=Default; AccessRights=AvailabilityOnly}, @{FolderName=Calendar; User=Anonymous; AccessRights=None}, @{FolderName=Calendar; User=Ann Lee; AccessRights=Reviewer}\n   PermissionsRecordCount: 3\n")]
        [InlineData("UserPermissionRemoveMailboxFolderPermission", "EmailOfMailbox=bob@contoso.com|FolderPath=Calendar|EmailOfUserWhoNeedsAccess=ann@contoso.com", null, "!\"User\":\"Ann Lee\"")]
        [InlineData("UserPermissionAddSendAsPermission", "EmailOfMailbox=bob@contoso.com|EmailOfUserWhoNeedsAccess=ann@contoso.com", null, "{\"Trustee\":\"ann@contoso.com\",\"AccessRights\":[\"SendAs\"]}")]
        [InlineData("UserPermissionGetMailboxRecipientPermission", "!SHOWPERMISSIONFORASPECIFICUSERORALL=User|EmailOfMailbox=ann@contoso.com|EmailOfUserWhoHasAccess=bob@contoso.com",
            "Permissions: @{Identity=ann; Trustee=bob@contoso.com; AccessControlType=Allow; AccessRights=SendAs; IsInherited=False}\n   PermissionsEntryCount: 1\n")]
        [InlineData("UserPermissionsGetMailboxRecipientPermissions", "Mailboxtocheck=ann@contoso.com", "PermissionsEntryCount: 2\n")]
        [InlineData("UserPermissionRemoveSendAsPermission", "EmailOfMailbox=ann@contoso.com|EmailOfUserWhoNeedsAccess=bob@contoso.com", null, "!{\"Trustee\":\"bob@contoso.com\"")]
        [InlineData("Office365DistributionGroupListAllGroups", "", "GroupsCount: 2\n")]
        [InlineData("Office365DistributionGroupExists", "GroupName=Marketing", "Conditional: True\n")]
        [InlineData("Office365DistributionGroupGetGroupInformation", "!GETALLORONEGROUP=OneGroup|GroupName=Sales Team",
            "DistributionGroups: @{Name=Sales Team; DisplayName=Sales Team; Alias=salesteam; PrimarySmtpAddress=salesteam@contoso.com; GroupType=Universal; ManagedBy=ann;")]
        [InlineData("Office365DistributionGroupsGetInformation", "GroupName=salesteam@contoso.com", "CustomAttribute1: EMEA\n")]
        [InlineData("Office365DistributionGroupGetMembers", "GroupName=Marketing",
            "GrpMembers: @{Name=bob; DisplayName=Bob Jones; PrimarySmtpAddress=bob@contoso.com; RecipientType=UserMailbox}, @{Name=Sales Team; DisplayName=Sales Team; PrimarySmtpAddress=salesteam@contoso.com; RecipientType=MailUniversalDistributionGroup}\n   GrpMembersRowCount: 2\n")]
        [InlineData("Office365DistributionGroupIsUserMember", "GroupName=Sales Team|EmailAddress=ann@contoso.com", "Conditional: True\n")]
        [InlineData("Office365DistributionGroupAdd", "Name=Support|PrimarySMTPAddress=support@contoso.com|Alias=support|ManagedByEmailAddress=ann@contoso.com|!ModerationEnabled=True|Moderator=bob@contoso.com|!IgnoreNamingPolicy=True",
            null, "\"Name\":\"Support\",\"Alias\":\"support\",\"DisplayName\":\"Support\",\"PrimarySmtpAddress\":\"support@contoso.com\"", "\"ManagedBy\":[\"ann\"],\"ModeratedBy\":[\"bob\"]", "\"ModerationEnabled\":true")]
        [InlineData("Office365DistributionGroupMemberAdd", "EmailAddress=bob@contoso.com|GroupName=Sales Team", null, "\"Members\":[\"ann@contoso.com\",\"bob@contoso.com\"]")]
        [InlineData("Office365DistributionGroupMemberRemove", "EmailAddress=bob@contoso.com|GroupName=Marketing", null, "\"Members\":[\"salesteam@contoso.com\"]")]
        [InlineData("Office365DistributionGroupModify", "GroupName=Marketing|MemberDisplayName=Marketing EU|PrimarySMTPAddress=mkt@contoso.com|ManagedBy=bob@contoso.com|Name=|Alias=|EmailAddresses="
            + "|!memberjoinrestriction=ApprovalRequired_approval|!memberdepartrestriction=Open_unrestricted_depart|!HideFromExchangeList=Enabled_hide|!BypassNestedModerationEnabled=Enabled", null,
            "\"DisplayName\":\"Marketing EU\",\"PrimarySmtpAddress\":\"mkt@contoso.com\",\"ManagedBy\":[\"bob\"]", "\"EmailAddresses\":[\"marketing@contoso.com\"],\"MemberJoinRestriction\":\"ApprovalRequired\",\"HiddenFromAddressListsEnabled\":true")]
        [InlineData("Office365DistributionGroupRemove", "GroupName=Sales Team", null, "!\"Name\":\"Sales Team\"")]
        [InlineData("Office365RoleGroupListAllGroups", "",
            "RoleGroups: @{Name=Organization Management; DisplayName=Organization Management; Description=Manages the Exchange organization.; Members=admin; Roles=Mail Recipients, Role Management}, @{Name=Help Desk;")]
        [InlineData("Office365RoleGroupExists", "GroupName=Help Desk", "Conditional: True\n")]
        [InlineData("Office365GetRoleGroup", "GroupName=Organization Management", "RoleGroupType: Standard\n")]
        [InlineData("CollectOffice365ExchangeMailboxes", "",
            "Organization: @{Name=contoso.onmicrosoft.com; Guid=0e000000-0000-0000-0000-000000000001; IsOffice365=True}\n   Mailboxes: @{Name=ann; OrganizationGuid=0e000000-0000-0000-0000-000000000001; Guid=00000000-0000-0000-0000-00000000aa01; MailboxGuid=00000000-0000-0000-0000-00000000aa02; EmailAddress=ann@contoso.com; "
            + "MailboxSize=52 KB (53,248 bytes); ExchangeVersion=0.20 (15.0.0.0); MailboxEntries=20; DisconnectedDate=; IsQuarantined=False; DeletedItemCount=4; StorageLimitStatus=BelowLimit}, @{Name=bob;")]
        public void ExchangeStep(string type, string inputs, string expected, params string[] checks)
        {
            RunStep(type, inputs, expected, checks);
        }

        [Theory]
        [InlineData("UserExists", "Authentication Error: Bad username or password.")]
        [InlineData("MailboxExists", "AADSTS50126: Error validating credentials due to invalid username or password.")]
        public void AWrongAdministratorPasswordIsRefused(string type, string reason)
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(Seed(), Variables, Step(type, "EmailAddress=ann@contoso.com", "[BadPwd]")));

            Assert.Equal(1, exit);
            Assert.Contains(" = Failed", output);
            Assert.Contains(reason, output);
        }

        /// <summary>
        /// The inputs that carry CommonItemPropertyTypeConverter, written as attributes (as the
        /// designer writes them): a text and a [Pwd] variable.
        /// </summary>
        [Fact]
        public void AnActivityWithCommonItemPropertyInputsTakesThemAsAttributes()
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(Seed(), Variables, "<p:UserListAllUserInformation TypeName=\"UserListAllUserInformation\""
                + " SOffice365AdminUsername=\"admin@contoso.com\" SOffice365AdminUsername_DisplayArg=\"admin@contoso.com\" SOffice365AdminPassword=\"[Pwd]\""
                + " SOffice365AdminPassword_DisplayArg=\"[Pwd]\" DomainName=\"fabrikam.com\" />"));

            Assert.True(exit == 0, output);
            Assert.Contains("UserInformation: @{DisplayName=Eve Hill; UserPrincipalName=eve@fabrikam.com;", output);
        }

        /// <summary>
        /// The security group steps in a loop over a group's members, the group name linked to the
        /// item's DisplayName: the member that is a group (Sales Leads) gives its own members.
        /// </summary>
        [Fact]
        public void SecurityGroupStepsInALoopTakeTheGroupNameFromTheItem()
        {
            string Linked(string type, string inputs) => Step(type, "!GroupName=|!GroupName_DisplayArg=Item.DisplayName|!GroupName_Item=[Item]|!GroupName_ItemProp=DisplayName" + inputs);
            var (_, output) = PolicyRunner.Run(PolicyRunner.Write(Seed(), Variables + "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Members\" /><Variable x:TypeArguments=\"x:Object\" Name=\"Item\" />",
                Step("Office365GetSecurityGroupMembers", "GroupName=Sales|!GroupMembers=[Members]")
                + "<p:ForEachLoop TypeName=\"ForEachLoop\" CollectionName=\"[Members]\" CollectionDisplayName=\"Members\" ItemValue=\"[Item]\"><p:ForEachLoop.Each><p:ForEachSequence><p:ForEachSequence.Activities>"
                + Linked("Office365GetSecurityGroupMembers", "") + Linked("Office365SecurityGroupIsUserMember", "|Emailaddress=bob@contoso.com")
                + Linked("Office365SecurityGroupMemberInformation", "|Emailaddress=bob@contoso.com")
                + "</p:ForEachSequence.Activities></p:ForEachSequence></p:ForEachLoop.Each></p:ForEachLoop>"));

            Assert.Contains("GroupMembers: @{DisplayName=Bob Jones;", output);
            Assert.Contains("Conditional: True", output);
            Assert.Contains("MemberDisplayedName: Bob Jones", output);
        }

        [Fact]
        public void CollectingADomainGivesTheGuidsTheResultsCacheReads()
        {
            string domain = new Guid(MD5.HashData(Encoding.UTF8.GetBytes("contoso.com"))).ToString();
            string output = RunStep("CollectOffice365ActiveDirectory", "DomainName=contoso.com",
                $"Domain: @{{Name=contoso.com; ObjectGUID={domain}; Description=Verified domain of Contoso; IsOffice365=True}}\n", new string[0]);
            Assert.Contains($"@{{DomainGuid={domain}; DisplayName=Ann Lee; ObjectGuid=00000000-0000-0000-0000-0000000000a1; Email=ann@contoso.com; ManagerGuid=; City=Seattle;", output);
            Assert.Contains($"Group_Users: @{{DomainGuid={domain}; GroupGuid=00000000-0000-0000-0000-0000000000f1; MemberGuid=00000000-0000-0000-0000-0000000000a1}}, "
                + $"@{{DomainGuid={domain}; GroupGuid=00000000-0000-0000-0000-0000000000f2; MemberGuid=00000000-0000-0000-0000-0000000000b1}}\n", output);
            Assert.Contains($"Group_Groups: @{{DomainGuid={domain}; GroupGuid=00000000-0000-0000-0000-0000000000f1; MemberGuid=00000000-0000-0000-0000-0000000000f2}}\n", output);
            Assert.DoesNotContain("eve@fabrikam.com", output);
        }
    }
}
