using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>The files and folders activities, each in a small policy run by the start program.</summary>
    public class FilesTests
    {
        private static readonly CultureInfo EnUs = new CultureInfo("en-US");

        // Required _Item arguments of some activities are bound to this empty variable.
        private const string NoneVariable = "<Variable x:TypeArguments=\"x:Object\" Name=\"None\" />";

        /// <summary>Runs a policy of these steps in the folder; returns the exit code and the output (\n line ends).</summary>
        private static (int Exit, string Output) Run(string folder, string steps, string variables = "")
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, variables, steps));
            return (exit, output.Replace("\r", ""));
        }

        /// <summary>Name="value" Name_DisplayArg="value" for each pair (name, value, name, value, ...).</summary>
        private static string Args(params string[] pairs)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < pairs.Length; i += 2)
                sb.AppendFormat(" {0}=\"{1}\" {0}_DisplayArg=\"{1}\"", pairs[i], pairs[i + 1]);
            return sb.ToString();
        }

        private static string File(string folder, string name, string text)
        {
            string path = Path.Combine(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void CalculateFileHashesGiveTheMd5AndSha512OfTheContent()
        {
            string folder = PolicyRunner.TempFolder();
            string path = File(folder, "a.txt", "hello\n");

            var (exit, output) = Run(folder,
                "<p:CalculateFileMD5 TypeName=\"CalculateFileMD5\"" + Args("FileName", path) + " />" +
                "<p:CalculateFileSHA512 TypeName=\"CalculateFileSHA512\"" + Args("FileName", path) + " />");

            Assert.Equal(0, exit);
            Assert.Contains("Hash: " + Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes("hello\n"))), output);
            Assert.Contains("Hash: " + Convert.ToHexString(SHA512.HashData(Encoding.ASCII.GetBytes("hello\n"))), output);
        }

        [Fact]
        public void CleanMgrReportsThatCleanMgrExeIsMissing()
        {
            // CleanMgr's C# looks for cleanmgr.exe under %windir% (Windows only); a windir without
            // it is reported in Details before any registry change.
            string folder = PolicyRunner.TempFolder();
            string windir = Environment.GetEnvironmentVariable("windir");
            Environment.SetEnvironmentVariable("windir", folder);
            try
            {
                var (exit, output) = Run(folder, "<p:CleanMgr TypeName=\"CleanMgr\" RunAsType=\"LoggedInUser\" RecycleBin=\"True\" />");

                Assert.Equal(1, exit);
                Assert.Contains("Clean Mgr = Failed", output);
                Assert.Contains("Details: Unable to find CleanMgr.exe", output);
            }
            finally
            {
                Environment.SetEnvironmentVariable("windir", windir);
            }
        }

        [Fact]
        public void CompareFileGivesTheLinesThatDiffer()
        {
            string folder = PolicyRunner.TempFolder();
            string one = File(folder, "one.txt", "a\nb\nc\n");
            string two = File(folder, "two.txt", "a\nB\nc\n");

            var (exit, output) = Run(folder, "<p:CompareFile TypeName=\"CompareFile\"" + Args("File1", one, "File2", two) + " />");

            Assert.Equal(0, exit);
            Assert.Contains("@{InputObject=b; SideIndicator=<=}", output);
            Assert.Contains("@{InputObject=B; SideIndicator==>}", output);
            Assert.Equal(2, output.Split("@{").Length - 1);
        }

        [Fact]
        public void CopyFileFromAndToServerCopyOverLocalPaths()
        {
            string folder = PolicyRunner.TempFolder();
            string share = File(folder, "server/report.txt", "data");
            string local = Path.Combine(folder, "local.txt");
            string back = Path.Combine(folder, "server", "back.txt");

            var (exit, output) = Run(folder,
                "<p:CopyFileFromServer TypeName=\"CopyFileFromServer\"" + Args("FileName", share, "CopyName", local) + " UserName=\"\" />" +
                "<p:CopyFileToServer TypeName=\"CopyFileToServer\"" + Args("FileName", local, "CopyName", back) + " UserName=\"\" />");

            Assert.Equal(0, exit);
            Assert.Equal("data", System.IO.File.ReadAllText(local));
            Assert.Equal("data", System.IO.File.ReadAllText(back));
        }

        [Fact]
        public void CopyFolderCopiesTheTreeIntoAnExistingDestination()
        {
            string folder = PolicyRunner.TempFolder();
            File(folder, "src/sub/a.txt", "a");
            string target = Directory.CreateDirectory(Path.Combine(folder, "dst")).FullName;

            var (exit, output) = Run(folder, "<p:CopyFolder TypeName=\"CopyFolder\"" + Args("FolderName", Path.Combine(folder, "src"), "Destination", target) + " />");

            Assert.Equal(0, exit);
            Assert.Equal("a", System.IO.File.ReadAllText(Path.Combine(target, "src", "sub", "a.txt")));
            Assert.True(System.IO.File.Exists(Path.Combine(folder, "src", "sub", "a.txt")));
        }

        [Fact]
        public void DeleteFileWithRecurseDeletesTheMatchingFilesBelowTheFolder()
        {
            string folder = PolicyRunner.TempFolder();
            string top = File(folder, "a.tmp", "");
            string below = File(folder, "sub/b.tmp", "");
            string kept = File(folder, "sub/c.txt", "");

            var (exit, output) = Run(folder, "<p:DeleteFile TypeName=\"DeleteFile\"" + Args("FileName", Path.Combine(folder, "*.tmp")) + " Recurse=\"True\" />");

            Assert.Equal(0, exit);
            Assert.False(System.IO.File.Exists(top));
            Assert.False(System.IO.File.Exists(below));
            Assert.True(System.IO.File.Exists(kept));
        }

        [Fact]
        public void DeleteFilesOlderThanXDaysKeepsTheNewerFiles()
        {
            string folder = PolicyRunner.TempFolder();
            string old = File(folder, "old.log", "");
            string recent = File(folder, "recent.log", "");
            string other = File(folder, "other.txt", "");
            System.IO.File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));
            System.IO.File.SetLastWriteTime(other, DateTime.Now.AddDays(-10));

            var (exit, output) = Run(folder, "<p:DeleteFilesOlderThanXDays TypeName=\"DeleteFilesOlderThanXDays\"" +
                Args("FolderPath", folder, "FileNamePattern", "*.log") + " olderThanLimit=\"7.5\" />");

            Assert.Equal(0, exit);
            Assert.False(System.IO.File.Exists(old));
            Assert.True(System.IO.File.Exists(recent));
            Assert.True(System.IO.File.Exists(other));
        }

        [Fact]
        public void DeleteFolderDeletesOnlyAnEmptyFolderWithoutRecurse()
        {
            string folder = PolicyRunner.TempFolder();
            string full = Path.GetDirectoryName(File(folder, "full/a.txt", ""));
            string gone = Path.GetDirectoryName(File(folder, "gone/a.txt", ""));

            var (exit, output) = Run(folder,
                "<p:DeleteFolder TypeName=\"DeleteFolder\"" + Args("Folder", full) + " Recurse=\"False\" />" +
                "<p:DeleteFolder TypeName=\"DeleteFolder\"" + Args("Folder", gone) + " />");

            Assert.Equal(1, exit);
            Assert.Contains("is not empty and Recurse is off", output);
            Assert.True(Directory.Exists(full));
            Assert.False(Directory.Exists(gone));
        }

        [Fact]
        public void FileAndFolderDatesAreTheirCreationAndLastWriteTimes()
        {
            string folder = PolicyRunner.TempFolder();
            string path = File(folder, "dir/a.txt", "");
            string dir = Path.GetDirectoryName(path);
            var modified = new DateTime(2020, 1, 2, 3, 4, 5);
            var folderModified = new DateTime(2021, 6, 7, 20, 9, 10);
            System.IO.File.SetLastWriteTime(path, modified);
            Directory.SetLastWriteTime(dir, folderModified);

            var (exit, output) = Run(folder,
                "<p:FileCreationDate TypeName=\"FileCreationDate\"" + Args("FileName", path) + " />" +
                "<p:FileModificationDate TypeName=\"FileModificationDate\"" + Args("FileName", path) + " />" +
                "<p:FolderCreationDate TypeName=\"FolderCreationDate\"" + Args("Folder", dir) + " />" +
                "<p:FolderModificationDate TypeName=\"FolderModificationDate\"" + Args("Folder", dir) + " />");

            Assert.Equal(0, exit);
            Assert.Contains("File Creation Date\n   Date: " + System.IO.File.GetCreationTime(path).ToString(EnUs), output);
            Assert.Contains("File Modification Date\n   Date: " + modified.ToString(EnUs), output);
            Assert.Contains("Folder Creation Date\n   Date: " + Directory.GetCreationTime(dir).ToString(EnUs), output);
            Assert.Contains("Folder Modification Date\n   Date: " + folderModified.ToString(EnUs), output);
        }

        [Fact]
        public void FileSearchListsTheMatchingFilesAndFolders()
        {
            string folder = PolicyRunner.TempFolder();
            File(folder, "a.txt", "");
            File(folder, "b.log", "");
            File(folder, "sub/c.txt", "");
            Directory.CreateDirectory(Path.Combine(folder, "notes.txt"));

            var (exit, output) = Run(folder, "<p:FileSearch TypeName=\"FileSearch\"" + Args("Folder", folder, "Filter", "*.txt") + " Recurse=\"True\" />");

            Assert.Equal(0, exit);
            // a.txt, sub/c.txt and the folder notes.txt.
            Assert.Contains("Files: PolicyExecutor.FileListInfo, PolicyExecutor.FileListInfo, PolicyExecutor.FileListInfo\n", output);
        }

        [Fact]
        public void FileSearchInALoopTakesItsFilterFromTheItem()
        {
            // Each pass searches for the Name of one file that the first search found.
            string folder = PolicyRunner.TempFolder();
            File(folder, "a.txt", "");
            File(folder, "sub/b.txt", "");

            var (exit, output) = Run(folder,
                "<p:FileSearch TypeName=\"FileSearch\"" + Args("Folder", folder, "Filter", "*.txt") + " Recurse=\"True\" Files=\"[Files]\" />" +
                "<p:ForEachLoop TypeName=\"ForEachLoop\" CollectionName=\"[Files]\" CollectionDisplayName=\"Files\" ItemValue=\"[Item]\"><p:ForEachLoop.Each><p:ForEachSequence><p:ForEachSequence.Activities>" +
                "<p:FileSearch TypeName=\"FileSearch\"" + Args("Folder", folder) + " Filter=\"\" Filter_DisplayArg=\"Item.Name\" Filter_Item=\"[Item]\" Filter_ItemProp=\"Name\" Recurse=\"True\" />" +
                "</p:ForEachSequence.Activities></p:ForEachSequence></p:ForEachLoop.Each></p:ForEachLoop>",
                "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Files\" /><Variable x:TypeArguments=\"x:Object\" Name=\"Item\" />");

            Assert.True(exit == 0, output);
            Assert.Equal(2, output.Split('\n').Count(l => l.Trim() == "Files: PolicyExecutor.FileListInfo"));
        }

        [Fact]
        public void FolderFileCountCountsInEachFolderThatFileSearchFound()
        {
            // Each FileListInfo's Directory feeds the folder of the counting step in a loop: the
            // top folder holds a.txt and the policy file, sub three files.
            string folder = PolicyRunner.TempFolder();
            File(folder, "a.txt", "");
            File(folder, "sub/b.txt", "");
            File(folder, "sub/c.log", "");
            File(folder, "sub/d.log", "");

            var (exit, output) = Run(folder,
                "<p:FileSearch TypeName=\"FileSearch\"" + Args("Folder", folder, "Filter", "*.txt") + " Recurse=\"True\" Files=\"[Files]\" />" +
                "<p:ForEachLoop TypeName=\"ForEachLoop\" CollectionName=\"[Files]\" CollectionDisplayName=\"Files\" ItemValue=\"[Item]\"><p:ForEachLoop.Each><p:ForEachSequence><p:ForEachSequence.Activities>" +
                "<p:FolderFileCount TypeName=\"FolderFileCount\" Folder=\"\" Folder_DisplayArg=\"Item.Directory\" Folder_Item=\"[Item]\" Folder_ItemProp=\"Directory\"" + Args("Filter", "*") + " Recurse=\"False\" />" +
                "</p:ForEachSequence.Activities></p:ForEachSequence></p:ForEachLoop.Each></p:ForEachLoop>",
                "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Files\" /><Variable x:TypeArguments=\"x:Object\" Name=\"Item\" />");

            Assert.Equal(0, exit);
            Assert.Contains("FileCount: 2", output);
            Assert.Contains("FileCount: 3", output);
        }

        [Fact]
        public void FindTextAndReplaceTextInFile()
        {
            string folder = PolicyRunner.TempFolder();
            string path = File(folder, "a.txt", "version a.b and axb\n");

            var (exit, output) = Run(folder,
                "<p:FindTextInFile TypeName=\"FindTextInFile\"" + Args("File", path, "SearchFor", "A[.]B") + " UseRegularExpression=\"True\" />" +
                "<p:ReplaceTextInFile TypeName=\"ReplaceTextInFile\"" + Args("File", path, "SearchFor", "a.b", "ReplaceWith", "$1") + " />");

            Assert.Equal(0, exit);
            Assert.Equal(2, output.Split("Found: True").Length - 1);
            Assert.Equal("version $1 and axb\n", System.IO.File.ReadAllText(path));
        }

        [Fact]
        public void FindTopNFilesBySizeAndAge()
        {
            string folder = PolicyRunner.TempFolder();
            string first = File(folder, "first.dat", new string('x', 20));
            Thread.Sleep(50);
            string second = File(folder, "sub/second.dat", new string('x', 30));
            Thread.Sleep(50);
            string third = File(folder, "third.dat", new string('x', 10));
            string find = Args("Folder", folder, "Filter", "*.dat", "Count", "2") + " Recurse=\"True\" />";

            var (exit, output) = Run(folder,
                "<p:FindTopNFilesBySize TypeName=\"FindTopNFilesBySize\"" + find +
                "<p:FindTopNNewestFiles TypeName=\"FindTopNNewestFiles\"" + find +
                "<p:FindTopNOldestFiles TypeName=\"FindTopNOldestFiles\"" + find);

            Assert.Equal(0, exit);
            Assert.Contains("Find Top N Files By Size\n   FileList: " + second + ", " + first + "\n", output);
            Assert.Contains("Find Top N Newest Files\n   FileList: " + third + ", " + second + "\n", output);
            Assert.Contains("Find Top N Oldest Files\n   FileList: " + first + ", " + second + "\n", output);
        }

        [Fact]
        public void FindTopNFilesBySizeTakesItsCountFromALoopItem()
        {
            // Count is linked to the Length of each token ("ab": 2), not given as a number.
            string folder = PolicyRunner.TempFolder();
            string big = File(folder, "big.dat", new string('x', 30)), mid = File(folder, "mid.dat", new string('x', 20));
            File(folder, "small.dat", "x");

            var (exit, output) = Run(folder,
                "<p:SplitString TypeName=\"SplitString\"" + Args("StringToSplit", "ab", "Separator", ",") + " Tokens=\"[Tokens]\" />" +
                "<p:ForEachLoop TypeName=\"ForEachLoop\" CollectionName=\"[Tokens]\" CollectionDisplayName=\"Tokens\" ItemValue=\"[Item]\"><p:ForEachLoop.Each><p:ForEachSequence><p:ForEachSequence.Activities>" +
                "<p:FindTopNFilesBySize TypeName=\"FindTopNFilesBySize\"" + Args("Folder", folder, "Filter", "*.dat") + " Count_DisplayArg=\"Item.Length\" Count_Item=\"[Item]\" Count_ItemProp=\"Length\" Recurse=\"False\" />" +
                "</p:ForEachSequence.Activities></p:ForEachSequence></p:ForEachLoop.Each></p:ForEachLoop>",
                "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Tokens\" /><Variable x:TypeArguments=\"x:Object\" Name=\"Item\" />");

            Assert.True(exit == 0, output);
            Assert.Contains("FileList: " + big + ", " + mid + "\n", output);
        }

        [Fact]
        public void FolderSizeAddsUpTheFilesBelowTheFolder()
        {
            string folder = PolicyRunner.TempFolder();
            string data = Path.GetDirectoryName(File(folder, "data/a.txt", new string('x', 100)));
            File(folder, "data/.hidden", new string('x', 20));
            File(folder, "data/sub/b.txt", new string('x', 5));

            var (exit, output) = Run(folder, "<p:FolderSize TypeName=\"FolderSize\"" + Args("Folder", data) + " />");

            Assert.Equal(0, exit);
            Assert.Contains("SizeInfo: 125", output);
            Assert.Contains("FileCount: 3", output);
        }

        [Fact]
        public void GetAvailableDiskSpaceGivesTheFreeGigabytesOfTheDrive()
        {
            string folder = PolicyRunner.TempFolder();

            var (exit, output) = Run(folder, "<p:GetAvailableDiskSpace TypeName=\"GetAvailableDiskSpace\"" + Args("Drive", folder) + " />");

            Assert.Equal(0, exit);
            string text = output.Split('\n').First(l => l.Contains("FreeDiskSpace: ")).Trim();
            double free = double.Parse(text.Substring("FreeDiskSpace: ".Length).Replace(" GB", ""), EnUs);
            double expected = new DriveInfo(folder).AvailableFreeSpace / 1073741824.0;
            Assert.InRange(free, expected - 0.5, expected + 0.5);
            Assert.Contains("DiskSpace: " + free.ToString(EnUs), output);
        }

        [Fact]
        [System.Runtime.Versioning.UnsupportedOSPlatform("windows")]
        public void FolderPermissionsAreSetAndReadFromTheModeHere()
        {
            // Here (no Get-Acl) the rights of Everyone are the folder's "other" mode bits, and
            // each of owner, group and others with a right is one access rule: the folder's
            // owner and Everyone, the file's owner and group.
            string folder = PolicyRunner.TempFolder();
            string dir = Directory.CreateDirectory(Path.Combine(folder, "d")).FullName;
            string file = File(folder, "d/a.txt", "");
            System.IO.File.SetUnixFileMode(dir, (UnixFileMode)Convert.ToInt32("702", 8));
            System.IO.File.SetUnixFileMode(file, (UnixFileMode)Convert.ToInt32("640", 8));
            string items = " ResourcePath_Item=\"[None]\" User_Item=\"[None]\" Domain_Item=\"[None]\" Read_Item=\"[None]\" Write_Item=\"[None]\"" +
                " Modify_Item=\"[None]\" ExecutePriv_Item=\"[None]\" FullControl_Item=\"[None]\"";

            var (exit, output) = Run(folder,
                "<p:SetFolderPermissions TypeName=\"SetFolderPermissions\"" + Args("ResourcePath", dir, "User", "Everyone", "Domain", ".") +
                " Read=\"Allow\" ExecutePriv=\"Allow\" Write=\"Deny\"" + items + " />" +
                "<p:GetFolderPermissions TypeName=\"GetFolderPermissions\"" + Args("ResourcePath", dir) + " ResourcePath_Item=\"[None]\" />" +
                "<p:GetFilePermissions TypeName=\"GetFilePermissions\"" + Args("ResourcePath", file) + " ResourcePath_Item=\"[None]\" />",
                NoneVariable);

            Assert.Equal(0, exit);
            Assert.Equal("705", Convert.ToString((int)System.IO.File.GetUnixFileMode(dir), 8));
            string owner = "@{IdentityReference=" + Environment.UserName + "; FileSystemRights=";
            Assert.Contains("ResourceAclList: " + owner + "Read, Write, Execute; AccessControlType=Allow; IsInherited=False; InheritanceFlags=None; PropagationFlags=None}, " +
                "@{IdentityReference=Everyone; FileSystemRights=Read, Execute; AccessControlType=Allow;", output);
            Assert.Contains("ResourceAclList: " + owner + "Read, Write; AccessControlType=Allow;", output);
            Assert.Contains("FileSystemRights=Read; AccessControlType=Allow;", output);
            Assert.Equal(4, output.Split("@{IdentityReference=").Length - 1);
        }

        [Fact]
        public void MoveAndRenameFilesAndFolders()
        {
            string folder = PolicyRunner.TempFolder();
            string source = File(folder, "a.txt", "new");
            string existing = File(folder, "dir/b.txt", "old");
            string dir = Path.GetDirectoryName(existing);

            var (exit, output) = Run(folder,
                "<p:MoveFile TypeName=\"MoveFile\"" + Args("FileName", source, "Destination", existing) + " Overwrite=\"True\" FileName_Item=\"[None]\" Destination_Item=\"[None]\" Overwriten_Item=\"[None]\" />" +
                "<p:RenameFile TypeName=\"RenameFile\"" + Args("FileName", existing, "NewName", "c.txt") + " FileName_Item=\"[None]\" NewName_Item=\"[None]\" />" +
                "<p:RenameFolder TypeName=\"RenameFolder\"" + Args("Folder", dir, "NewName", "renamed") + " Folder_Item=\"[None]\" NewName_Item=\"[None]\" />" +
                "<p:MoveFolder TypeName=\"MoveFolder\"" + Args("Folder", Path.Combine(folder, "renamed"), "NewLocation", Path.Combine(folder, "moved")) + " Folder_Item=\"[None]\" NewLocationn_Item=\"[None]\" />",
                NoneVariable);

            Assert.Equal(0, exit);
            Assert.Equal(4, output.Split("Result: 0").Length - 1);
            Assert.False(System.IO.File.Exists(source));
            Assert.False(Directory.Exists(dir));
            Assert.Equal("new", System.IO.File.ReadAllText(Path.Combine(folder, "moved", "c.txt")));
        }

        [Fact]
        public void RemoveNetworkShareRemovesTheShare()
        {
            // The SmbShare stand-in keeps each share as a file under PEE_STANDIN_STATE.
            string folder = PolicyRunner.TempFolder();
            string state = Environment.GetEnvironmentVariable("PEE_STANDIN_STATE");
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            try
            {
                string share = File(folder, "smbshares/Reports.json", "{ \"Name\": \"Reports\", \"Path\": \"C:\\\\Reports\" }");
                string other = File(folder, "smbshares/Public.json", "{ \"Name\": \"Public\", \"Path\": \"C:\\\\Public\" }");

                var (exit, output) = Run(folder, "<p:RemoveNetworkShare TypeName=\"RemoveNetworkShare\"" + Args("SharedFile", "reports") + " />");

                Assert.Equal(0, exit);
                Assert.False(System.IO.File.Exists(share));
                Assert.True(System.IO.File.Exists(other));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", state);
            }
        }

        [Fact]
        public void MissingFileIsAFailedStepWithItsReason()
        {
            string folder = PolicyRunner.TempFolder();
            string missing = Path.Combine(folder, "missing.txt");

            var (exit, output) = Run(folder, "<p:FileCreationDate TypeName=\"FileCreationDate\"" + Args("FileName", missing) + " />");

            Assert.Equal(1, exit);
            Assert.Contains("File Creation Date = Failed", output);
            Assert.Contains("The file " + missing + " does not exist.", output);
        }
    }
}
