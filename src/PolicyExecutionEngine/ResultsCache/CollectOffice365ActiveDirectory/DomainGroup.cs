/*
 * Reuses the Active Directory DomainGroup handler's XPath and ObjectGuid key with its own task
 * name, name attribute and TaskId, and names its cache file after a DomainGuid from LatestResults.
 */
using System;
using System.Xml.XPath;

namespace PolicyExecutionEngine.ResultsCache.CollectOffice365ActiveDirectory
{
    public class DomainGroup : ResultsCache.CollectActiveDirectoryUsers.DomainGroup
    {
        public DomainGroup()
            : base()
        {
            TaskName = "CollectOffice365ActiveDirectory - DomainGroup";
            XPathExpression = "outputArgs/DomainGroup";
            TaskNameAttribute = "CollectOffice365ActiveDirectory";
            TaskId = new Guid("48F77E87-3C54-4BD1-AA30-D4EAFED84FC4");
        }

        public override string GetPath()
        {
            try
            {
                // XPathSelectElement returns only the first DomainGroup element, so its DomainGuid
                // names the single file for the whole result set.
                var node = LatestResults.XPathSelectElement(XPathExpression);
                string objectGuid = GetAttributeValue(node, "DomainGuid", true);
                return string.Format("{0}\\{1}-{2}", Cache.GetFolderPath(), TaskId, objectGuid);

            }
            catch (Exception ex)
            {
                logger.ErrorFormat("KeySelector: {0}", ex.Message);
                throw;
            }
        }

    }
}
