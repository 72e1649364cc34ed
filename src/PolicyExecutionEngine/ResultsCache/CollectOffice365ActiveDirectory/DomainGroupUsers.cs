/*
 * Reuses the Active Directory DomainGroupUsers handler's XPath and three-part key with its own
 * task name, name attribute and TaskId, and picks its cache file from the first Group_Users
 * element's DomainGuid.
 */
using System;
using System.Xml.XPath;

namespace PolicyExecutionEngine.ResultsCache.CollectOffice365ActiveDirectory
{
    public class DomainGroupUsers : ResultsCache.CollectActiveDirectoryUsers.DomainGroupUsers
    {
        public DomainGroupUsers()
            : base()
        {
            TaskName = "CollectOffice365ActiveDirectory - DomainGroupUsers";
            XPathExpression = "outputArgs/Group_Users";
            TaskNameAttribute = "CollectOffice365ActiveDirectory";
            TaskId = new Guid("B8A7187A-F549-42DC-9438-8AF8A92820AF");
        }

        public override string GetPath()
        {
            try
            {
                // Only the first match is read, so every Group_Users item in one result set is
                // written to that element's domain file.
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
