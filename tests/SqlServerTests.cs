using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The SQL Server activities, run against the SqlServer stand-in module (stubs/modules/SqlServer,
    /// databases as SQLite files) and, for the instance list and ports, the service and registry
    /// stand-ins, whose state each test seeds in its own folder (PEE_STANDIN_STATE). Before the step
    /// the policy makes the database Sales through ExecuteSQLQuery: Orders (3000 rows, an index on
    /// Customer) and Notes (2 rows). In a step, %F% stands for the state folder.
    /// </summary>
    public class SqlServerTests
    {
        private const string Passwords = "<Variable x:TypeArguments=\"p:Password\" Name=\"Pwd\"><Variable.Default><Literal x:TypeArguments=\"p:Password\"><p:Password PasswordValue=\"Secret1\" /></Literal></Variable.Default></Variable>"
            + "<Variable x:TypeArguments=\"p:Password\" Name=\"Bad\"><Variable.Default><Literal x:TypeArguments=\"p:Password\"><p:Password PasswordValue=\"secret1\" /></Literal></Variable.Default></Variable>";

        private const string Sales = "Server=\"localhost\" Server_DisplayArg=\"localhost\" Database=\"Sales\" Database_DisplayArg=\"Sales\"";

        private const string Setup = "<p:ExecuteSQLQuery TypeName=\"ExecuteSQLQuery\" Server=\"localhost\" Database=\"master\" Database_DisplayArg=\"master\" SQLQuery=\"CREATE DATABASE Sales\" />"
            + "<p:ExecuteSQLQuery TypeName=\"ExecuteSQLQuery\" " + Sales + " SQLQuery=\"CREATE TABLE Orders (Id INT PRIMARY KEY, Customer NVARCHAR(50), Amount DECIMAL(10, 2));"
            + " CREATE INDEX IX_Orders_Customer ON Orders (Customer); WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i &lt; 3000)"
            + " INSERT INTO Orders SELECT i, 'C' || (i * 7919 % 3001), i * 1.5 FROM n; CREATE TABLE Notes (Id INT, Text NVARCHAR(100)); INSERT INTO Notes VALUES (1, 'a'), (2, 'b')\" />";

        private static string Seed()
        {
            string folder = PolicyRunner.TempFolder();
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            foreach (var (file, text) in new[] {
                ("sqlserver/MSSQLSERVER/logins.json", "{\"sa\":\"Secret1\"}"),
                ("services/MSSQLSERVER.json", "{\"Name\":\"MSSQLSERVER\",\"Status\":\"Running\",\"StartType\":\"Automatic\"}"),
                ("services/MSSQL$SQLEXPRESS.json", "{\"Name\":\"MSSQL$SQLEXPRESS\",\"Status\":\"Stopped\"}"),
                ("services/MSSQLFDLauncher.json", "{\"Name\":\"MSSQLFDLauncher\",\"Status\":\"Running\"}"),
                ("registry/HKEY_LOCAL_MACHINE.json", "{" + Key("Instance Names\\\\SQL", "\"MSSQLSERVER\":" + Sz("MSSQL16.MSSQLSERVER") + ",\"SQLEXPRESS\":" + Sz("MSSQL16.SQLEXPRESS")) + ","
                    + Key("MSSQL16.MSSQLSERVER" + IpAll, "\"TcpPort\":" + Sz("1433") + ",\"TcpDynamicPorts\":" + Sz("")) + ","
                    + Key("MSSQL16.SQLEXPRESS" + IpAll, "\"TcpPort\":" + Sz("") + ",\"TcpDynamicPorts\":" + Sz("49723")) + "}") })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.WriteAllText(Path.Combine(folder, file), text);
            }
            return folder;
        }

        private const string IpAll = "\\\\MSSQLServer\\\\SuperSocketNetLib\\\\Tcp\\\\IPAll";

        private static string Key(string key, string values) => "\"SOFTWARE\\\\Microsoft\\\\Microsoft SQL Server\\\\" + key + "\":{" + values + "}";

        private static string Sz(string data) => "{\"Type\":\"REG_SZ\",\"Data\":\"" + data + "\"}";

        /// <summary>Runs Setup and the step in a policy; checks that it succeeded and that the output holds each expected text.</summary>
        private static string RunStep(string folder, string step, params string[] expected)
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, Passwords, Setup + step.Replace("%F%", folder)));

            Assert.True(exit == 0, output);
            foreach (string text in expected)
                Assert.Contains(text.Replace("%F%", folder), output);
            return output;
        }

        [Theory]
        [InlineData("<p:ExecuteSQLQuery TypeName=\"ExecuteSQLQuery\" " + Sales + " Protocol=\"tcp\" User=\"sa\" Password=\"[Pwd]\" SQLQuery=\"SELECT COUNT(*), SUM(Amount) FROM Orders WHERE Id &gt; 1000\" OutputDelimiter=\";\" />",
            "ResultSet: 2000;6001500\n")]
        [InlineData("<p:ConnectToDatabase TypeName=\"ConnectToDatabase\" Server=\"\" Database=\"Sales\" Database_DisplayArg=\"Sales\" Pipe=\".\" User=\"sa\" Password=\"[Pwd]\" />",
            "Connect To Database = Success")]
        [InlineData("<p:ListSQLDatabases TypeName=\"ListSQLDatabases\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" />",
            "DatabaseList: MSSQLSERVER/master, MSSQLSERVER/Sales\n")]
        [InlineData("<p:GetSQLDatabaseFiles TypeName=\"GetSQLDatabaseFiles\" " + Sales + " />",
            "DataBaseFiles: Sales (ROWS, ", " MB): %F%/sqlserver/MSSQLSERVER/Sales.mdf\n")]
        [InlineData("<p:ListSQLTablesBySize TypeName=\"ListSQLTablesBySize\" " + Sales + " Count=\"1\" />",
            "TableList: dbo.Orders (3000 rows, ")]
        [InlineData("<p:SQLDatabaseDefragmentationLevel TypeName=\"SQLDatabaseDefragmentationLevel\" " + Sales + " Table=\"dbo.Notes\" />",
            "IndexDefragList: Notes.Notes (CLUSTERED INDEX): 0%\n")]
        [InlineData("<p:SQLIntegrityCheckDB TypeName=\"SQLIntegrityCheckDB\" " + Sales + " />", "ActionResult: OK: ok\n")]
        [InlineData("<p:SQLIntegrityCheckDBAllocations TypeName=\"SQLIntegrityCheckDBAllocations\" " + Sales + " />", "ActionResult: OK: ok\n")]
        [InlineData("<p:SQLIntegrityCheckCatalog TypeName=\"SQLIntegrityCheckCatalog\" " + Sales + " />", "ActionResult: OK: ok\n")]
        [InlineData("<p:SQLIntegrityCheckDBTables TypeName=\"SQLIntegrityCheckDBTables\" " + Sales + " TableName=\"dbo.Orders\" TableName_DisplayArg=\"Orders\" />", "ActionResult: OK: ok\n")]
        [InlineData("<p:SQLRebuildTableIndexes TypeName=\"SQLRebuildTableIndexes\" " + Sales + " Table=\"Orders\" Table_DisplayArg=\"Orders\" />",
            "ActionResult: Orders (CLUSTERED INDEX): ", ", IX_Orders_Customer (NONCLUSTERED INDEX): ")]
        [InlineData("<p:SQLReorgTableIndexes TypeName=\"SQLReorgTableIndexes\" " + Sales + " Table=\"dbo.Notes\" Table_DisplayArg=\"Notes\" />",
            "ActionResult: Notes (CLUSTERED INDEX): 0%\n")]
        [InlineData("<p:SQLUpdateStatistics TypeName=\"SQLUpdateStatistics\" " + Sales + " ScanType=\"Full\" />"
            + "<p:ExecuteSQLQuery TypeName=\"ExecuteSQLQuery\" " + Sales + " SQLQuery=\"SELECT tbl, idx, stat FROM sqlite_stat1 ORDER BY tbl, idx\" />",
            "ResultSet: Notes,,2, Orders,IX_Orders_Customer,3000 1, Orders,sqlite_autoindex_Orders_1,3000 1\n")]
        [InlineData("<p:ListSQLInstances TypeName=\"ListSQLInstances\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" />",
            "InstanceList: SQLEXPRESS (Stopped), MSSQLSERVER (Running)\n")]
        [InlineData("<p:ListSQLPorts TypeName=\"ListSQLPorts\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" />",
            "PortList: MSSQLSERVER:1433, SQLEXPRESS:49723\n")]
        public void SqlServerStep(string step, params string[] expected)
        {
            RunStep(Seed(), step, expected);
        }

        /// <summary>After most of Orders is deleted, the file is as large as the pages the shrink reports.</summary>
        [Theory]
        [InlineData("<p:SQLShrinkDatabase TypeName=\"SQLShrinkDatabase\" " + Sales + " TargetSize=\"10\" />")]
        [InlineData("<p:SQLShrinkDatabaseFile TypeName=\"SQLShrinkDatabaseFile\" " + Sales + " FileName=\"Sales\" TargetSize=\"1\" />")]
        public void ShrinkingReleasesTheFreePages(string step)
        {
            string folder = Seed();
            string output = RunStep(folder, "<p:ExecuteSQLQuery TypeName=\"ExecuteSQLQuery\" " + Sales + " SQLQuery=\"DELETE FROM Orders WHERE Id &gt; 100\" />" + step,
                "DbId: 2\n", "FileID: 1\n");

            long current = long.Parse(Regex.Match(output, @"CurrentSize: (\d+)").Groups[1].Value);
            Assert.Equal(long.Parse(Regex.Match(output, @"UsedPages: (\d+)").Groups[1].Value), current);
            Assert.Equal(current * 8192, new FileInfo(Path.Combine(folder, "sqlserver/MSSQLSERVER/Sales.mdf")).Length);
            Assert.True(current < 10, output);
        }

        [Fact]
        public void BackupAllDBCopiesEachDatabaseToTheBackupFolder()
        {
            string folder = Seed();
            RunStep(folder, "<p:BackupAllDB TypeName=\"BackupAllDB\" Server=\"localhost\" Instance=\"MSSQLSERVER\" Instance_DisplayArg=\"MSSQLSERVER\" User=\"sa\" Password=\"[Pwd]\" />");

            string instance = Path.Combine(folder, "sqlserver", "MSSQLSERVER");
            var backups = Directory.GetFiles(Path.Combine(instance, "Backup")).Select(Path.GetFileName).OrderBy(n => n).ToArray();
            Assert.Equal(2, backups.Length);
            Assert.Matches(@"^master_\d{8}_\d{6}\.bak$", backups[0]);
            Assert.Matches(@"^Sales_\d{8}_\d{6}\.bak$", backups[1]);
            Assert.Equal(File.ReadAllBytes(Path.Combine(instance, "Sales.mdf")), File.ReadAllBytes(Path.Combine(instance, "Backup", backups[1])));
        }

        [Theory]
        [InlineData("FolderLocation=\"%F%/maint\" FilesExtension=\"\" UseFileAge=\"True\" AgeRange=\"4\" RangeOption=\"Weeks\"", "old.bak")]
        [InlineData("DeleteOption=\"REPORT\" FolderLocation=\"%F%/maint\" UseFileAge=\"False\"", "old.txt")]
        [InlineData("FileToDelete=\"%F%/maint/new.bak\" DeleteSpecificFile=\"True\"", "new.bak")]
        public void CleanupTaskDeletesTheFilesItIsGiven(string inputs, string deleted)
        {
            string folder = Seed();
            Directory.CreateDirectory(Path.Combine(folder, "maint"));
            foreach (var (name, days) in new[] { ("old.bak", 40), ("new.bak", 2), ("old.txt", 40) })
            {
                File.WriteAllText(Path.Combine(folder, "maint", name), name);
                File.SetLastWriteTime(Path.Combine(folder, "maint", name), DateTime.Now.AddDays(-days));
            }
            RunStep(folder, "<p:SQLMaintenanceCleanupTask TypeName=\"SQLMaintenanceCleanupTask\" Computer=\"localhost\" " + inputs + " />",
                "DeletedFiles: %F%/maint/" + deleted + "\n");

            Assert.Equal(new[] { "new.bak", "old.bak", "old.txt" }.Where(n => n != deleted), Directory.GetFiles(Path.Combine(folder, "maint")).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void ConnectingWithAWrongPasswordFails()
        {
            string folder = Seed();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, Passwords, Setup
                + "<p:ConnectToDatabase TypeName=\"ConnectToDatabase\" " + Sales + " Protocol=\"tcp\" User=\"sa\" Password=\"[Bad]\" />"));

            Assert.Equal(1, exit);
            Assert.Contains("Connect To Database = Failed", output);
            Assert.Contains("Login failed for user 'sa'.", output);
        }
    }
}
