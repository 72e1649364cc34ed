using System;
using System.Xml.Linq;


namespace PolicyExecutor
{
    public class AmpVersion
    {
        public const int MAX_SUPPORTED_VER = 1;
        public const string MIN_SUPPORTED_VER = "1.1.22.0";

        public static bool Supported(Version verAmp)
        {
            if (1 == verAmp.Major && new Version(MIN_SUPPORTED_VER) <= verAmp)
                return true;
            return false;
        }

        public static bool Supported(string strAmpFile)
        {
            Version verAmp = getAmpVersion(strAmpFile);

            return Supported(verAmp);
        }

        public static Version GetAmpFileVersion(string strAmpFile)
        {
            return getAmpVersion(strAmpFile);
        }

        public static string GetPolicyName(string strAmpFile)
        {
            return getPolicyAttributeValue(strAmpFile, "Name");           
        }

        private static Version getAmpVersion(string strAmpFile)
        {
            // A Version attribute that is non-empty but malformed reaches the Version constructor
            // outside any try block, so it throws instead of falling back to 0.0.0.0.
            if (!string.IsNullOrEmpty(getPolicyAttributeValue(strAmpFile, "Version")))
                return new Version(getPolicyAttributeValue(strAmpFile, "Version"));
            else
                return new Version("0.0.0.0");
        }

        private static string getPolicyAttributeValue(string strAmpFile, string strAttributeName)
        {
            try
            {
                XDocument xDoc = XDocument.Parse(strAmpFile);
                XAttribute attrAmpVersion = xDoc.Root.Attribute(strAttributeName);

                // A missing attribute leaves attrAmpVersion null. That case, like unparseable XML,
                // lands in the catch below and yields an empty string.
                return attrAmpVersion.Value.ToString();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
