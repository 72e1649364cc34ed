/*
 * Unpacks ZIP archives with System.IO.Compression and builds them with SharpZipLib. CompressFiles
 * chooses its method by what the source path is. A directory is zipped recursively with FastZip, a
 * single file becomes a one-entry archive written through ZipOutputStream, and any other path
 * throws FileNotFoundException.
 */
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System;
using ICSharpCode.SharpZipLib.Core;
using System.IO;

namespace PolicyExecutor
{
    public class FileExtractor
    {
        public void ExtractFiles(string strZipFile, string strDestination)
        {
            // ExtractToDirectory throws an IOException when a file it would write already exists
            // in strDestination.
            System.IO.Compression.ZipFile.ExtractToDirectory(strZipFile,strDestination);
        }
        public void CompressFiles(string strZipFileName, string strFileOrDirectory)
        {
            if (Directory.Exists(strFileOrDirectory))
            {
                FastZip fastZip = new FastZip();
                // An empty file filter selects every file; true recurses into subdirectories.
                fastZip.CreateZip(strZipFileName, strFileOrDirectory, true, string.Empty);
                return;
            }
            if (File.Exists(strFileOrDirectory))
            {
                FileInfo zipFileInfo = new FileInfo(strZipFileName);
                FileInfo fileInfo = new FileInfo(strFileOrDirectory);
                // The archive's parent folder is created first because File.Create fails when it
                // does not exist.
                if(!Directory.Exists(zipFileInfo.Directory.FullName))
                {
                    Directory.CreateDirectory(zipFileInfo.Directory.FullName);
                }
                using (FileStream outFileStream = File.Create(strZipFileName))
                {
                    using (ZipOutputStream zipOutputStream = new ZipOutputStream(outFileStream))
                    {
                        zipOutputStream.SetLevel(3);

                        // The entry holds only the file's name, so extraction places it at the
                        // archive root; level 3 favours speed over size.
                        ZipEntry zipEntry = new ZipEntry(fileInfo.Name);
                        zipEntry.DateTime = DateTime.UtcNow;
                        zipOutputStream.PutNextEntry(zipEntry);

                        byte[] buffer = new byte[4096];
                        using (FileStream fileStream = File.OpenRead(strFileOrDirectory))
                        {
                            StreamUtils.Copy(fileStream, zipOutputStream, buffer);
                        }
                        zipOutputStream.CloseEntry();
                        // With IsStreamOwner set, Close finishes the archive and also closes
                        // outFileStream, which the outer using then disposes again without error.
                        zipOutputStream.IsStreamOwner = true;
                        zipOutputStream.Close();
                    }
                }
                return;
            }
            else
            {
                throw new FileNotFoundException(string.Format("Unable to find: {0}", strFileOrDirectory));
            }
        }
        public void CreateZip(string zipFileName, string sourceDirectory, bool recurse, string fileFilter)
        {
            FastZip fastZip = new FastZip();
            fastZip.CreateZip(File.Create(zipFileName), sourceDirectory, recurse, fileFilter, null);
        }
    }
}
