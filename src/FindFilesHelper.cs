/*
 * Enumerates files under a folder through the ZetaLongPaths types and returns them as lists: all
 * matches, the largest N, or the N newest or oldest by creation time. It also offers a delete that
 * checks for the file first. The three listing methods share one pattern: they pick top-level or
 * recursive search from the recurse flag, reject a missing folder, default an empty filter to *.*,
 * and run the query. Any exception is written to Trace and rethrown. Nothing is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using ZetaLongPaths ;

namespace PolicyExecutor
{
    public class FindFilesHelper
    {
        /// <summary>
        /// Sort-order codes for ListTopFilesByCreationDate; only DATEASCENDING is compared there,
        /// so any other value gives newest first.
        /// </summary>
        public static int DATEASCENDING = 1;
        public static int DATEDESCENDING = 2;

        public void testMethod()
        {
            Console.WriteLine("Hello world");
        }
        
        public List<ZlpFileInfo> ListTopFilesBySize(string startingFolder, string filter, int topN, bool recurse)
        {
            List<ZlpFileInfo> listItem = new List<ZlpFileInfo>();

            SearchOption recursiveFilter = SearchOption.TopDirectoryOnly;
            if (recurse)
            {
                recursiveFilter = SearchOption.AllDirectories;
            }
            try
            {
                ZlpDirectoryInfo rootDirectory = new ZlpDirectoryInfo(startingFolder);
                if (!rootDirectory.Exists)
                {
                    throw new DirectoryNotFoundException("The provided directory was not found " + startingFolder);
                }
                if (string.IsNullOrEmpty(filter))
                {
                    filter = "*.*";
                }
                IEnumerable<ZlpFileInfo> files = rootDirectory.GetFiles(filter, recursiveFilter);
               
                // Sorted largest first. For sizes 10, 50 and 30 bytes with topN 2, the result is
                // the 50 and 30 byte files. A topN of zero or less yields an empty list.
                IEnumerable<ZlpFileInfo> item = from file in files
                                                let len = file.Length
                                                orderby len descending
                                                select file;

                item = item.Take(topN);
                if (item != null)
                {
                    // The query is lazy, so enumeration and sorting happen here, inside the try,
                    // and their errors also reach the Trace log.
                    listItem = item.ToList();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("ERROR " + e);
                throw e;
            }
            return listItem;
        }

        public List<ZlpFileInfo> ListFiles(string startingFolder, string filter, bool recurse)
        {
            List<ZlpFileInfo> listItem = new List<ZlpFileInfo>();

            SearchOption recursiveFilter = SearchOption.TopDirectoryOnly;
            if (recurse)
            {
                recursiveFilter = SearchOption.AllDirectories;
            }
            try
            {
                ZlpDirectoryInfo rootDirectory = new ZlpDirectoryInfo(startingFolder);
                if (!rootDirectory.Exists)
                {
                    throw new DirectoryNotFoundException("The provided directory was not found " + startingFolder);
                }
                if (string.IsNullOrEmpty(filter))
                {
                    filter = "*.*";
                }
                IEnumerable<ZlpFileInfo> files = rootDirectory.GetFiles(filter, recursiveFilter);
                listItem.AddRange(files);

            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("ERROR " + e);
                throw e;
            }
            return listItem;
        }

        public List<ZlpFileInfo> ListTopFilesByCreationDate(string startingFolder, string filter, int topN, int order, bool recurse)
        {
            List<ZlpFileInfo> listItem = new List<ZlpFileInfo>();

            SearchOption recursiveFilter = SearchOption.TopDirectoryOnly;
            if (recurse)
            {
                recursiveFilter = SearchOption.AllDirectories;
            }
            try
            {
                ZlpDirectoryInfo rootDirectory = new ZlpDirectoryInfo(startingFolder);
                if (!rootDirectory.Exists)
                {
                    throw new DirectoryNotFoundException("The provided directory was not found " + startingFolder);
                }
                if (string.IsNullOrEmpty(filter))
                {
                    filter = "*.*";
                }
                IEnumerable<ZlpFileInfo> files = rootDirectory.GetFiles(filter, recursiveFilter);

                // Files whose CreationTime has year 1 are dropped, and ties on creation time are
                // broken by FullName ascending in both directions.
                IEnumerable<ZlpFileInfo> item = from file in files
                                               let filedate = file.CreationTime
                                               where filedate.Year > 1
                                               orderby filedate descending, file.FullName 
                                               select file;

                item = item.Take(topN);
                // Rebuilds the query from files, not from the descending result, so ascending
                // returns the oldest topN rather than the newest ones reversed. With files A, B
                // and C created in that order and topN 2, the default gives C, B and ascending
                // gives A, B.
                if (order == DATEASCENDING)
                {
                    item = from file in files
                           let filedate = file.CreationTime
                           where filedate.Year > 1
                           orderby filedate ascending, file.FullName
                           select file;
                    item = item.Take(topN);
                }
                if (item != null)
                {
                    listItem = item.ToList();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("ERROR " + e);
                throw e;
            }
            return listItem;
        }
        /// <summary>
        /// Throws FileNotFoundException when the path does not exist; unlike the listing methods it
        /// has no try block, so nothing is written to Trace.
        /// </summary>
        public void DeleteFile(string fileToDelete)
        {
            if (!ZlpIOHelper.FileExists(fileToDelete))
            {
                throw new FileNotFoundException("File " + fileToDelete + " Not Found!");
            }
            ZlpIOHelper.DeleteFile(fileToDelete);
        }


      }
}
