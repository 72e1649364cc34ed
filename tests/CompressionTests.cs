using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>The compression activities through the start program, on files in a temp folder.</summary>
    public class CompressionTests
    {
        private readonly string dir = PolicyRunner.TempFolder();

        private string Run(string activity, int expectedExit = 0)
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(dir, "", activity));
            Assert.True(expectedExit == exit, output);
            return output;
        }

        private string File(string name, string text = "x")
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        private string Zip(string name, params string[] entries)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                foreach (string entry in entries)
                    using (var w = new StreamWriter(zip.CreateEntry(entry).Open())) w.Write(entry);
            return path;
        }

        private static string Entries(string zip)
        {
            using (var archive = ZipFile.OpenRead(zip))
                return string.Join(",", archive.Entries.Select(e => e.FullName).OrderBy(n => n));
        }

        [Fact]
        public void CompressFileWritesItsZipBesideIt()
        {
            string file = File("a.txt");
            string output = Run("<p:CompressFile TypeName=\"CompressFile\" File=\"" + file + "\" File_DisplayArg=\"x\" Computer=\"localhost\" Computer_DisplayArg=\"x\" />");
            Assert.Contains("Compress File = Success", output);
            Assert.Equal("a.txt", Entries(file + ".zip"));
        }

        [Fact]
        public void CompressFolderWithoutRecurseTakesOnlyItsOwnFiles()
        {
            File("f/a.txt"); File("f/sub/b.txt");
            string output = Run("<p:CompressFolder TypeName=\"CompressFolder\" Folder=\"" + Path.Combine(dir, "f") + "\" Folder_DisplayArg=\"x\" Computer=\"localhost\" Computer_DisplayArg=\"x\" Recurse=\"False\" />");
            Assert.Contains("Compress Folder = Success", output);
            Assert.Equal("a.txt", Entries(Path.Combine(dir, "f.zip")));
        }

        [Fact]
        public void CreateZipFileTakesTheFilesMatchingAWildcardInSubfoldersToo()
        {
            File("f/a.txt"); File("f/b.log"); File("f/sub/c.txt");
            string zip = Path.Combine(dir, "out.zip");
            string output = Run("<p:CreateZipFile TypeName=\"CreateZipFile\" FileName=\"" + zip + "\" FileName_DisplayArg=\"x\" Files=\"" + Path.Combine(dir, "f", "*.txt") + "\" Files_DisplayArg=\"x\" />");
            Assert.Contains("Create Zip File = Success", output);
            Assert.Equal("a.txt,sub/c.txt", Entries(zip));
        }

        [Fact]
        public void DecompressFileExpandsTheArchiveWhereItIs()
        {
            string zip = Zip("d/a.zip", "a.txt", "sub/b.txt");
            string output = Run("<p:DecompressFile TypeName=\"DecompressFile\" File=\"" + zip + "\" File_DisplayArg=\"x\" Computer=\"localhost\" Computer_DisplayArg=\"x\" />");
            Assert.Contains("Decompress File = Success", output);
            Assert.Equal("sub/b.txt", System.IO.File.ReadAllText(Path.Combine(dir, "d", "sub", "b.txt")));
        }

        [Fact]
        public void DecompressFolderWithoutRecurseLeavesArchivesInSubfolders()
        {
            Zip("d/top.zip", "a.txt"); Zip("d/sub/low.zip", "b.txt");
            string output = Run("<p:DecompressFolder TypeName=\"DecompressFolder\" Folder=\"" + Path.Combine(dir, "d") + "\" Folder_DisplayArg=\"x\" Computer=\"localhost\" Computer_DisplayArg=\"x\" Recurse=\"False\" />");
            Assert.Contains("Decompress Folder = Success", output);
            Assert.True(System.IO.File.Exists(Path.Combine(dir, "d", "a.txt")));
            Assert.False(System.IO.File.Exists(Path.Combine(dir, "d", "sub", "b.txt")));
        }

        [Fact]
        public void ExtractCompressedFilesExtractsIntoTheDestination()
        {
            string zip = Zip("a.zip", "a.txt", "sub/b.txt");
            string dest = Path.Combine(dir, "dest");
            string output = Run("<p:ExtractCompressedFiles TypeName=\"ExtractCompressedFiles\" FileName=\"" + zip + "\" FileName_DisplayArg=\"x\" Destination=\"" + dest + "\" Destination_DisplayArg=\"x\" />");
            Assert.Contains("Extract Compressed Files = Success", output);
            Assert.Equal("a.txt", System.IO.File.ReadAllText(Path.Combine(dest, "a.txt")));
            Assert.True(System.IO.File.Exists(Path.Combine(dest, "sub", "b.txt")));
        }

        [Fact]
        public void BackupZipsTheFolderDownToTheRecursionDepthIntoTheOutputDirectory()
        {
            File("src/a.txt"); File("src/sub/b.txt"); File("src/sub/deep/c.txt");
            string outDir = Path.Combine(dir, "out");
            Directory.CreateDirectory(outDir);
            string output = Run("<p:Backup TypeName=\"Backup\" FolderFilters=\"" + Path.Combine(dir, "src") + "\" BackupName=\"bk\" BackupName_DisplayArg=\"bk\""
                + " OutputDirectory=\"" + outDir + "\" OutputDirectory_DisplayArg=\"x\" AppendCurrentDate=\"False\" />");
            string zip = Path.Combine(outDir, "bk.zip");
            Assert.Contains("Backup = Success", output);
            Assert.Contains("NumberOfFiles: 2", output);
            Assert.Contains("OutputFile: " + zip, output);
            string src = Path.Combine(dir, "src").TrimStart('/');
            Assert.Equal(src + "/a.txt," + src + "/sub/b.txt", Entries(zip));
        }

        [Fact]
        public void BackupToAnUnsetOutputDirectoryFailsTheStep()
        {
            // The output directory is a variable that holds nothing: the step fails before its
            // outputs are added.
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(dir, "<Variable x:TypeArguments=\"x:String\" Name=\"Out\" />",
                "<p:Backup TypeName=\"Backup\" FolderFilters=\"" + dir + "\" BackupName=\"bk\" BackupName_DisplayArg=\"bk\" OutputDirectory=\"[Out]\" OutputDirectory_DisplayArg=\"[Out]\" />"));
            Assert.True(exit == 1, output);
            Assert.Contains("Backup = Failed", output);
        }

        [Fact]
        public void MissingSourceFolderFailsTheStepWithItsReason()
        {
            string missing = Path.Combine(dir, "missing");
            string output = Run("<p:CompressFolder TypeName=\"CompressFolder\" Folder=\"" + missing + "\" Folder_DisplayArg=\"x\" Computer=\"localhost\" Computer_DisplayArg=\"x\" />", 1);
            Assert.Contains("Compress Folder = Failed", output);
            Assert.Contains("The folder " + missing + " does not exist.", output);
            Assert.False(System.IO.File.Exists(missing + ".zip"));
        }
    }
}
