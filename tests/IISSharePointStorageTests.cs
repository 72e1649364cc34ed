using System;
using System.Configuration;
using System.IO;
using System.Linq;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The IIS, SharePoint, cloud object storage (S3) and server event activities, run against the
    /// stand-in modules (stubs/modules) with state seeded per test in its own folder
    /// (PEE_STANDIN_STATE), and the server transport stand-in (stubs/FolderTransport).
    /// In a step, %F% stands for that folder.
    /// </summary>
    public class IISSharePointStorageTests
    {
        // One Password variable: the SharePoint administrator's password and the S3 secret key.
        private const string Variables = "<Variable x:TypeArguments=\"p:Password\" Name=\"Pwd\"><Variable.Default><Literal x:TypeArguments=\"p:Password\">"
            + "<p:Password PasswordValue=\"secret\" /></Literal></Variable.Default></Variable><Variable x:TypeArguments=\"x:Boolean\" Name=\"Exists\" />";

        /// <summary>
        /// Casting keeps the low 8 bits, so i = 40 gives 280 - 256 = 24. The 512 bytes therefore
        /// vary along the file, and a "=" check compares real content rather than one repeated
        /// byte.
        /// </summary>
        private static readonly byte[] Bytes = Enumerable.Range(0, 512).Select(i => (byte)(i * 7)).ToArray();

        /// <summary>Two sites (Shop's log folder holds two old files and a new one) and two pools.</summary>
        private static string SeedIis()
        {
            // Shop has id 2, so its logs sit in logs/W3SVC2, the path GetLogFilePath is expected
            // to print. Both sites point their log directory at %F%/logs, which is filled in
            // below.
            string folder = PolicyRunner.Seed(("iis/sites/Shop.json", "{\"name\":\"Shop\",\"id\":2,\"state\":\"Stopped\",\"physicalPath\":\"/srv/shop\",\"logFile\":{\"directory\":\"%F%/logs\"}}"),
                ("iis/sites/Default Web Site.json", "{\"name\":\"Default Web Site\",\"id\":1,\"state\":\"Started\",\"physicalPath\":\"/srv/www\",\"logFile\":{\"directory\":\"%F%/logs\"}}"),
                ("iis/apppools/ShopPool.json", "{\"name\":\"ShopPool\",\"state\":\"Started\",\"startTime\":\"2020-01-01T00:00:00\"}"),
                ("iis/apppools/OldPool.json", "{\"name\":\"OldPool\",\"state\":\"Stopped\",\"startTime\":\"2020-01-01T00:00:00\"}"),
                ("logs/W3SVC2/u_ex1.log", "old"), ("logs/W3SVC2/u_ex2.log", "new"), ("logs/W3SVC2/notes.txt", "old"));
            // The folder is known only once Seed has returned, so %F% in each site file is
            // replaced afterwards. A step that reads logFile.directory then gets a real path.
            foreach (string site in Directory.GetFiles(Path.Combine(folder, "iis/sites")))
                File.WriteAllText(site, File.ReadAllText(site).Replace("%F%", folder));
            // Only these two files are dated 40 days back, past the 30-day cut DeleteLogFiles is
            // given. notes.txt is as old as u_ex1.log but is not a .log file, so that step must
            // delete exactly one file and leave notes.txt in place.
            foreach (string old in new[] { "u_ex1.log", "notes.txt" })
                File.SetLastWriteTime(Path.Combine(folder, "logs/W3SVC2", old), DateTime.Now.AddDays(-40));
            return folder;
        }

        /// <summary>
        /// Each site lives in its own content database, so removing WSS_Content2 must take the
        /// empty site with it and leave the team site. The escaped backslashes give the stored
        /// login a single backslash after JSON parsing.
        /// </summary>
        private static string SeedSharePoint() => PolicyRunner.Seed(("sharepoint/farm.json",
            "{\"WebApplications\":[{\"Url\":\"http://sp\",\"ManagedPaths\":[{\"Name\":\"\",\"Type\":\"ExplicitInclusion\"},{\"Name\":\"sites\",\"Type\":\"WildcardInclusion\"}]}],"
            + "\"ContentDatabases\":[{\"Name\":\"WSS_Content\",\"WebApplication\":\"http://sp\"},{\"Name\":\"WSS_Content2\",\"WebApplication\":\"http://sp\"}],"
            + "\"Sites\":[{\"Url\":\"http://sp/sites/team\",\"ContentDatabase\":\"WSS_Content\",\"Title\":\"Team\",\"Groups\":[\"Team Members\",\"Team Owners\"],"
            + "\"Users\":[{\"UserLogin\":\"CONTOSO\\\\ann\",\"DisplayName\":\"Ann\",\"Email\":\"ann@contoso.com\",\"Groups\":[\"Team Members\"]}],"
            + "\"Lists\":[{\"Title\":\"Tasks\",\"Url\":\"Lists/Tasks\",\"Items\":[\"Plan\",\"Build\"]}]},"
            + "{\"Url\":\"http://sp/sites/empty\",\"ContentDatabase\":\"WSS_Content2\",\"Title\":\"Empty\",\"Groups\":[],\"Users\":[],\"Lists\":[]}]}"));

        /// <summary>The account's keys; its bucket archive holds old/a.bin, another account's bucket is other.</summary>
        private static string SeedStorage()
        {
            // credentials.json maps each access key to its secret. The Pwd variable's value
            // matches only the first key's entry. The bucket named other belongs to the second
            // key, so StorageStep can assert it never shows up for the first key.
            string folder = PolicyRunner.Seed(("s3/credentials.json", "{\"AKIAEXAMPLE\":\"secret\",\"AKIAOTHER\":\"other\"}"),
                ("s3/buckets/archive.json", "{\"BucketName\":\"archive\",\"Region\":\"us-east-1\",\"CreationDate\":\"2024-01-02T10:00:00\",\"Owner\":\"AKIAEXAMPLE\",\"Acl\":{}}"),
                ("s3/buckets/other.json", "{\"BucketName\":\"other\",\"Region\":\"us-east-1\",\"CreationDate\":\"2024-01-02T10:00:00\",\"Owner\":\"AKIAOTHER\",\"Acl\":{}}"));
            // This object gives the archive bucket content before any step runs.
            Directory.CreateDirectory(Path.Combine(folder, "s3/objects/archive/old"));
            File.WriteAllBytes(Path.Combine(folder, "s3/objects/archive/old/a.bin"), Bytes);
            // up.bin is the local source for UploadFile and holds the same bytes as the stored
            // object, so "=up.bin" checks work for uploads and downloads alike.
            File.WriteAllBytes(Path.Combine(folder, "up.bin"), Bytes);
            return folder;
        }

        /// <summary>
        /// Runs the steps in a policy of their own; checks that they succeeded, that the output
        /// holds expected, and each check on a file: "file|text" holds text (JSON compacted first),
        /// "file|!text" does not, "file|" is gone, "file|=other" has other's bytes. Returns the output.
        /// </summary>
        private static string RunSteps(string folder, string steps, string expected, string[] checks)
        {
            // %F% is replaced before the policy is written, so every step sees absolute paths into
            // this test's folder.
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, Variables, steps.Replace("%F%", folder)));

            // The output is the failure message, so a failed run shows its own log.
            Assert.True(exit == 0, output);
            if (expected != null)
                Assert.Contains(expected.Replace("%F%", folder), output);
            foreach (string check in checks)
            {
                // Only the first '|' splits a check, so the expected text may itself contain '|'.
                // File paths are relative to the test folder.
                string path = Path.Combine(folder, check.Substring(0, check.IndexOf('|'))), text = check.Substring(check.IndexOf('|') + 1);
                // "file|=other": the file holds the same bytes as the other file.
                if (text.StartsWith("="))
                    Assert.Equal(File.ReadAllBytes(Path.Combine(folder, text.Substring(1))), File.ReadAllBytes(path));
                else
                    PolicyRunner.CheckStateFile(folder, check);
            }
            return output;
        }

        /// <summary>
        /// The display text matches the name here. The StopSite row instead passes a lower-case
        /// name with display text "x", so the site must be found by SiteName regardless of case,
        /// and the display text must play no part.
        /// </summary>
        private const string Shop = "SiteName=\"Shop\" SiteName_DisplayArg=\"Shop\" IsVistaOrAbove=\"True\"";

        /// <summary>
        /// The configuration backup step, always named b1, used by the bare activity names in
        /// IisStep rows.
        /// </summary>
        private static string Backup(string type) =>
            "<p:" + type + " TypeName=\"" + type + "\" BackupName=\"b1\" BackupName_DisplayArg=\"b1\" IsVistaOrAbove=\"True\" />";

        /// <summary>
        /// RestartSite on a stopped site must leave it started. RestartIISApplicationPools must
        /// restart only started pools: ShopPool's seeded start time must change while OldPool stays
        /// exactly as seeded. Backup, then StartSite, then Restore must bring Shop back to Stopped.
        /// </summary>
        [Theory]
        [InlineData("<p:StartSite TypeName=\"StartSite\" " + Shop + " />", "ResultString: Started the web site Shop", "iis/sites/Shop.json|\"state\":\"Started\"")]
        [InlineData("<p:StopSite TypeName=\"StopSite\" SiteName=\"default web site\" SiteName_DisplayArg=\"x\" IsVistaOrAbove=\"True\" />", null,
            "iis/sites/Default Web Site.json|\"state\":\"Stopped\"")]
        [InlineData("<p:RestartSite TypeName=\"RestartSite\" " + Shop + " />", "ResultString: Restarted the web site Shop", "iis/sites/Shop.json|\"state\":\"Started\"")]
        [InlineData("<p:IIS7WebsiteExists TypeName=\"IIS7WebsiteExists\" " + Shop + " WebsiteExists=\"[Exists]\" />"
            + "<p:FormatString TypeName=\"FormatString\" Text=\"{}exists: {0}\" Input0=\"[Exists]\" Input0_DisplayArg=\"[Exists]\" />", "FormattedString: exists: True")]
        [InlineData("<p:GetLogFilePath TypeName=\"GetLogFilePath\" SiteName=\"Shop\" SiteName_DisplayArg=\"Shop\" IsVistaOrAbove=\"False\" />", "LogPath: %F%/logs/W3SVC2\n")]
        [InlineData("<p:DeleteLogFiles TypeName=\"DeleteLogFiles\" " + Shop + " Days=\"30\" Days_DisplayArg=\"30\" />", "Deleted 1 log files older than 30 days",
            "logs/W3SVC2/u_ex1.log|", "logs/W3SVC2/u_ex2.log|new", "logs/W3SVC2/notes.txt|old")]
        [InlineData("<p:RestartIISApplicationPools TypeName=\"RestartIISApplicationPools\" IsVistaOrAbove=\"True\" />", "ResultString: Restarted 1 application pools: ShopPool\n",
            "iis/apppools/ShopPool.json|!2020-01-01", "iis/apppools/OldPool.json|\"state\":\"Stopped\",\"startTime\":\"2020-01-01T00:00:00\"")]
        [InlineData("<p:BackupWebConfiguration TypeName=\"BackupWebConfiguration\" BackupName=\"b1\" BackupName_DisplayArg=\"b1\" />", null,
            "iis/backups/b1/sites/Shop.json|\"state\":\"Stopped\"", "iis/backups/b1/apppools/ShopPool.json|\"state\":\"Started\"")]
        [InlineData("BackupWebConfiguration|<p:StartSite TypeName=\"StartSite\" " + Shop + " />|RestoreWebConfiguration", null, "iis/sites/Shop.json|\"state\":\"Stopped\"")]
        [InlineData("BackupWebConfiguration|RemoveWebConfigurationBackup", "ResultString: Removed the IIS configuration backup b1", "iis/backups/b1/sites/Shop.json|")]
        public void IisStep(string steps, string expected, params string[] checks)
        {
            // A bare activity name in a "|" list is that configuration backup step for b1.
            steps = string.Concat(steps.Split('|').Select(s => s.StartsWith("<") ? s : Backup(s)));
            // Every row gets a freshly seeded folder, so rows cannot see each other's changes.
            RunSteps(SeedIis(), steps, expected, checks);
        }

        /// <summary>
        /// In an XAML attribute the backslash is a single character, so the administrator login
        /// reaches the step with one backslash.
        /// </summary>
        private const string Admin = " AdminName=\"CONTOSO\\spadmin\" AdminName_DisplayArg=\"x\" Password=\"[Pwd]\" Password_DisplayArg=\"x\"";
        private const string Team = "SiteURL=\"http://sp/sites/team\" SiteURL_DisplayArg=\"x\"";
        /// <summary>
        /// ExportTasks writes tasks.cmp into the test folder. The ImportSite row reads that same
        /// file, so the export must run first in the same policy.
        /// </summary>
        private const string ExportTasks = "<p:ExportSite TypeName=\"ExportSite\" " + Team + " ItemURL=\"Lists/Tasks\" Path=\"%F%/tasks.cmp\" Path_DisplayArg=\"x\"" + Admin + " />";
        private const string BackupTeam = "<p:BackupSite TypeName=\"BackupSite\" " + Team + " Path=\"%F%/team.bak\" Path_DisplayArg=\"x\" />";

        /// <summary>
        /// RemoveUser passes the login in lower case, so logins must match regardless of case.
        /// RestoreSite to a new URL must add a copy and keep the original site. ImportSite into the
        /// empty site must append the exported list. RemoveSiteContentDatabase must drop the sites
        /// in that database only.
        /// </summary>
        [Theory]
        [InlineData("<p:AddUserToSite TypeName=\"AddUserToSite\" " + Team + " UserAlias=\"CONTOSO\\bob\" UserAlias_DisplayArg=\"x\" UserDisplayName=\"Bob\" UserDisplayName_DisplayArg=\"x\""
            + " Email=\"bob@contoso.com\" Email_DisplayArg=\"x\" GroupName=\"Team Owners\" GroupName_DisplayArg=\"x\"" + Admin + " />", "Added CONTOSO\\bob to the group Team Owners",
            "sharepoint/farm.json|{\"UserLogin\":\"CONTOSO\\\\bob\",\"DisplayName\":\"Bob\",\"Email\":\"bob@contoso.com\",\"Groups\":[\"Team Owners\"]}")]
        [InlineData("<p:RemoveUser TypeName=\"RemoveUser\" " + Team + " UserName=\"contoso\\ann\" UserName_DisplayArg=\"x\"" + Admin + " />", null,
            "sharepoint/farm.json|!CONTOSO\\\\ann")]
        [InlineData(BackupTeam, null, "team.bak|{\"Url\":\"http://sp/sites/team\",\"ContentDatabase\":\"WSS_Content\",\"Title\":\"Team\"", "team.bak|\"UserLogin\":\"CONTOSO\\\\ann\"")]
        [InlineData(BackupTeam + "<p:RestoreSite TypeName=\"RestoreSite\" SiteURL=\"http://sp/sites/copy\" SiteURL_DisplayArg=\"x\" Path=\"%F%/team.bak\" Path_DisplayArg=\"x\" Overwrite=\"False\" />", null,
            "sharepoint/farm.json|{\"Url\":\"http://sp/sites/copy\",\"ContentDatabase\":\"WSS_Content\",\"Title\":\"Team\"", "sharepoint/farm.json|{\"Url\":\"http://sp/sites/team\"")]
        [InlineData(ExportTasks, null, "tasks.cmp|\"ItemUrl\":\"Lists/Tasks\",\"Lists\":[{\"Title\":\"Tasks\",\"Url\":\"Lists/Tasks\",\"Items\":[\"Plan\",\"Build\"]}]")]
        [InlineData(ExportTasks + "<p:ImportSite TypeName=\"ImportSite\" SiteURL=\"http://sp/sites/empty\" SiteURL_DisplayArg=\"x\" UpdateVersions=\"Overwrite\" Path=\"%F%/tasks.cmp\" Path_DisplayArg=\"x\"" + Admin + " />", null,
            "sharepoint/farm.json|\"Title\":\"Empty\",\"Groups\":[],\"Users\":[],\"Lists\":[{\"Title\":\"Tasks\",\"Url\":\"Lists/Tasks\",\"Items\":[\"Plan\",\"Build\"]}]")]
        [InlineData("<p:GetManagedPaths TypeName=\"GetManagedPaths\" URL=\"http://sp\" URL_DisplayArg=\"x\" />", "ManagedPaths: @{Name=; Type=ExplicitInclusion}, @{Name=sites; Type=WildcardInclusion}\n")]
        [InlineData("<p:MoveSiteContentDatabase TypeName=\"MoveSiteContentDatabase\" " + Team + " DestinationDatabase=\"WSS_Content2\" DestinationDatabase_DisplayArg=\"x\" />", null,
            "sharepoint/farm.json|{\"Url\":\"http://sp/sites/team\",\"ContentDatabase\":\"WSS_Content2\"")]
        [InlineData("<p:RemoveSiteContentDatabase TypeName=\"RemoveSiteContentDatabase\" DatabaseName=\"WSS_Content2\" DatabaseName_DisplayArg=\"x\" />", null,
            "sharepoint/farm.json|!WSS_Content2", "sharepoint/farm.json|!sites/empty", "sharepoint/farm.json|\"Url\":\"http://sp/sites/team\"")]
        public void SharePointStep(string steps, string expected, params string[] checks)
        {
            // Each row runs against a freshly seeded farm.
            RunSteps(SeedSharePoint(), steps, expected, checks);
        }

        /// <summary>
        /// SecretKey comes from the Pwd variable, whose value is the secret stored for this access
        /// key. A different key would fail signing, as MistakeIsAFailedStep shows.
        /// </summary>
        private const string Keys = " AccessKey=\"AKIAEXAMPLE\" AccessKey_DisplayArg=\"x\" SecretKey=\"[Pwd]\" SecretKey_DisplayArg=\"x\"";
        /// <summary>
        /// The remote path's leading slash is dropped when it is joined with FileKey, so the object
        /// key and its ACL entry both start with the year folder.
        /// </summary>
        private const string Upload = "<p:UploadFile TypeName=\"UploadFile\" BucketName=\"archive\" BucketName_DisplayArg=\"x\" RemotePath=\"/2024/\" RemotePath_DisplayArg=\"x\""
            + " FileKey=\"up.bin\" FileKey_DisplayArg=\"x\" FilePath=\"%F%/up.bin\" FilePath_DisplayArg=\"x\" ACL=\"public-read\"" + Keys + " />";

        /// <summary>
        /// RemoveBucket must delete only the bucket it names; archive.json must survive it.
        /// </summary>
        [Theory]
        [InlineData("<p:NewBucket TypeName=\"NewBucket\" BucketName=\"reports\" BucketName_DisplayArg=\"x\" Region=\"eu-west-1\"" + Keys + " />", null,
            "s3/buckets/reports.json|{\"BucketName\":\"reports\",\"Region\":\"eu-west-1\",", "s3/buckets/reports.json|\"Owner\":\"AKIAEXAMPLE\"")]
        [InlineData(Upload, null, "s3/objects/archive/2024/up.bin|=up.bin", "s3/buckets/archive.json|\"Acl\":{\"2024/up.bin\":\"public-read\"}")]
        [InlineData("<p:GetBuckets TypeName=\"GetBuckets\"" + Keys + " />", "Buckets: @{BucketName=archive; CreationDate=")]
        [InlineData(Upload + "<p:DownloadFile TypeName=\"DownloadFile\" BucketName=\"archive\" BucketName_DisplayArg=\"x\" FileKey=\"2024/up.bin\" FileKey_DisplayArg=\"x\""
            + " LocalPath=\"%F%/down/up.bin\" LocalPath_DisplayArg=\"x\"" + Keys + " />", "Path: %F%/down/up.bin\n", "down/up.bin|=up.bin")]
        [InlineData("<p:NewBucket TypeName=\"NewBucket\" BucketName=\"scratch\" BucketName_DisplayArg=\"x\" Region=\"\"" + Keys + " />"
            + "<p:RemoveBucket TypeName=\"RemoveBucket\" BucketName=\"scratch\" BucketName_DisplayArg=\"x\"" + Keys + " />", null, "s3/buckets/scratch.json|", "s3/buckets/archive.json|\"archive\"")]
        public void StorageStep(string steps, string expected, params string[] checks)
        {
            // The bucket of the other account is never seen.
            Assert.DoesNotContain("other", RunSteps(SeedStorage(), steps, expected, checks));
        }

        [Fact]
        public void EventGoesToTheServer()
        {
            // Events.xml in the transport folder is shared by every run, so a unique name is
            // needed to tell this test's event from earlier ones.
            string name = "Disk " + Guid.NewGuid().ToString("N");
            // Severity is given in lower case and must come back capitalised in both the step
            // output and the server file, so it is parsed without regard to case.
            string step = "<p:PrileFenEvent TypeName=\"PrileFenEvent\" Name=\"" + name + "\" Name_DisplayArg=\"x\" Details=\"C: is low\" Details_DisplayArg=\"x\" Severity=\"warning\" Source=\"srv1\" Category=\"Storage\" />";

            // No seeded state is needed; the event goes only to the transport folder.
            RunSteps(PolicyRunner.TempFolder(), step, "Event: @{Name=" + name + "; Details=C: is low; Severity=Warning; EntryType=Warning; Source=srv1; Category=Storage; Date=", new string[0]);
            // A relative TransportFolder setting is resolved against the test binaries' folder. A
            // rooted one is used as it is.
            string events = File.ReadAllText(Path.GetFullPath(Path.Combine(ConfigurationManager.AppSettings["TransportFolder"], "Events.xml"), AppContext.BaseDirectory));
            Assert.Contains("<Event Name=\"" + name + "\" Details=\"C: is low\" Severity=\"Warning\" Source=\"srv1\" Category=\"Storage\" Date=\"", events);
        }

        /// <summary>
        /// Each family's failure comes from its own source: a missing site, a missing user, a
        /// signature mismatch for the other account's key, and a Severity name the enumeration does
        /// not have.
        /// </summary>
        [Theory]
        [InlineData("iis", "<p:StartSite TypeName=\"StartSite\" SiteName=\"NoSuch\" SiteName_DisplayArg=\"x\" IsVistaOrAbove=\"True\" />", "Start Site",
            "Could not start the web site NoSuch: The web site NoSuch does not exist")]
        [InlineData("sharepoint", "<p:RemoveUser TypeName=\"RemoveUser\" " + Team + " UserName=\"CONTOSO\\nobody\" UserName_DisplayArg=\"x\"" + Admin + " />", "Remove User",
            "The user CONTOSO\\nobody could not be found in the web http://sp/sites/team.")]
        [InlineData("storage", "<p:GetBuckets TypeName=\"GetBuckets\" AccessKey=\"AKIAOTHER\" AccessKey_DisplayArg=\"x\" SecretKey=\"[Pwd]\" SecretKey_DisplayArg=\"x\" />", "Get Buckets",
            "The request signature we calculated does not match the signature you provided.")]
        [InlineData("event", "<p:PrileFenEvent TypeName=\"PrileFenEvent\" Name=\"Disk\" Name_DisplayArg=\"x\" Details=\"low\" Details_DisplayArg=\"x\" Severity=\"Critical\" Source=\"srv1\" Category=\"Storage\" />",
            "Prile Fen Event", "Unable to match the identifier name Critical to a valid enumerator name.")]
        public void MistakeIsAFailedStep(string family, string step, string displayName, string reason)
        {
            // The folder is seeded for the family, so the failure comes from the bad input and not
            // from missing state.
            string folder = family == "iis" ? SeedIis() : family == "sharepoint" ? SeedSharePoint() : family == "storage" ? SeedStorage() : PolicyRunner.TempFolder();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, Variables, step));

            // A failed step must make the run exit with 1, and the step's display name must be
            // reported as Failed.
            Assert.Equal(1, exit);
            Assert.Contains(displayName + " = Failed", output);
            Assert.Contains(reason, output);
        }
    }
}
