/*
 * Reads an XSLT sheet embedded in the executing assembly and returns its full text.
 */
using System;
using System.IO;
using System.Reflection;

namespace PolicyExecutor
{
    public class XsltRepository
    {
        public static String GetServicesXslt()
        {
            // Manifest resource names match exactly, so this must equal the embedded file's full
            // resource name.
            string usedFilename = "PolicyExecutionEngine.Repository.sampleGetServices_2.xsl";

            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream file = thisExe.GetManifestResourceStream(usedFilename);
            if (file != null)
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(file);
                string img = sr.ReadToEnd();
                return img;
            }
            else
            {
                // A missing resource throws rather than returning null.
                throw new FileNotFoundException("Cannot find " + usedFilename + " file.", usedFilename);
            }
        }
    }
}
