using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public class FTPHelper
    {
        /// <summary>
        /// Returns the raw lines of a detailed listing of the directory holding remoteFile. On any
        /// failure it returns a one-element array with the exception message, so an error looks
        /// like a one-line listing.
        /// </summary>
        public static string[] DirectoryResults(string host, string remoteFile, string username, string password)
        {
            try
            {
                List<string> lines = new List<string>();
                if (-1 == host.IndexOf("://"))
                {
                    host = "ftp://" + host;
                }
                // Only the directory part is listed: for remoteFile report.csv with no directory,
                // GetDirectoryName returns an empty string and the URL becomes host/, the server
                // root.
                var fixedRemoteFile = Path.GetDirectoryName(remoteFile);
                string path = string.Format("{0}/{1}", host, fixedRemoteFile);
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(path));
                request.UseBinary = true;
                request.Credentials = new NetworkCredential(username, password);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    string line = reader.ReadLine();
                    while (line != null)
                    {
                        lines.Add(line);

                        line = reader.ReadLine();
                    }
                }
                return lines.ToArray();
            }
            catch (Exception ex)
            {
                return new[] { ex.Message };
            }
        }
        /// <summary>
        /// Copies in 8 KB chunks until Read returns 0, writing only bytesRead bytes each pass;
        /// neither stream is closed here.
        /// </summary>
        private static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[8192];

            int bytesRead;
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }

        /// <summary>
        /// Lists remotePath by name only and returns true when any line equals the file name of
        /// remoteFile, ignoring case; connection or login errors are thrown rather than turned into
        /// false.
        /// </summary>
        public static bool DoesFileExist(String host, String remotePath, String remoteFile,
            String username, String password)
        {
            if (-1 == host.IndexOf("://"))
            {
                host = "ftp://" + host;
            }
            // Any directory part is dropped so only the bare name is compared; for example
            // dir/Report.CSV matches a listing line report.csv.
            remoteFile = Path.GetFileName(remoteFile);

            string path = string.Format("{0}/{1}", host, remotePath);
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(path));
            request.UseBinary = true;
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.ListDirectory;

            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                var fileName = Path.GetFileName(remoteFile);
                string line = reader.ReadLine();
                while (line != null)
                {
                    if (line.Equals(fileName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    line = reader.ReadLine();
                }
            }

            return false;
        }
        /// <summary>
        /// Stores localFilePath on the server as host/remotePath/name, where name is the file name
        /// part of remoteFile; a missing local file or failed transfer throws.
        /// </summary>
        public static void UploadFile(String host, String remotePath, String remoteFile, String localFilePath,
            String username, String password)
        {
            if (-1 == host.IndexOf("://"))
            {
                host = "ftp://" + host;
            }

            remoteFile = Path.GetFileName(remoteFile);

            string remoteFileName = Path.GetFileName(remoteFile);

            FileInfo file = new FileInfo(localFilePath);

            // Get the object used to communicate with the server.
            FtpWebRequest request = (FtpWebRequest)
                WebRequest.Create(string.Format("{0}/{1}/{2}", host, remotePath, remoteFileName));
            request.Credentials = new NetworkCredential(username, password);
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.UseBinary = true;
            request.ContentLength = file.Length;

            // The buffer size is set to 2kb
            int buffLength = 2048;
            byte[] buff = new byte[buffLength];

            // Opens a file to read
            using (FileStream fs = file.OpenRead())
            {
                using (Stream strm = request.GetRequestStream())
                {
                    // Writes only the count actually read; the loop ends when Read returns 0 at
                    // end of file, so an empty file sends no data.
                    var contentLen = fs.Read(buff, 0, buffLength);
                    while (contentLen != 0)
                    {
                        strm.Write(buff, 0, contentLen);
                        contentLen = fs.Read(buff, 0, buffLength);
                    }

                }
            }
        }

        /// <summary>
        /// Saves remoteFile, a path relative to the host, to localFilePath. Returns an empty string
        /// on success or the exception message on failure, so an empty result means success.
        /// </summary>
        public static string DownloadFile(String host, String remoteFile, String localFilePath, String username, String password)
        {
            try
            {
                if (-1 == host.IndexOf("://"))
                {
                    host = "ftp://" + host;
                }

                var path = string.Format("{0}/{1}", host, remoteFile);

                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(path);

                request.Credentials = new NetworkCredential(username, password);
                request.Method = WebRequestMethods.Ftp.DownloadFile;

                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    Stream responseStream = response.GetResponseStream();
                    // Create truncates any existing file, so no old trailing bytes remain after
                    // a shorter download.
                    using (Stream file = File.Create(localFilePath))
                    {
                        CopyStream(responseStream, file);
                    }
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
