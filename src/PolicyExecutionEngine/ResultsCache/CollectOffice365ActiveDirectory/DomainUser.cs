/*
 * Reuses the Active Directory DomainUser handler's XPath and ObjectGuid key with its own task
 * name, name attribute and TaskId, but names its cache file by DomainGuid rather than by a user
 * attribute.
 */
using System;
using System.Xml.XPath;

namespace PolicyExecutionEngine.ResultsCache.CollectOffice365ActiveDirectory
{
    public class DomainUser : ResultsCache.CollectActiveDirectoryUsers.DomainUser
    {
        public DomainUser()
            : base()
        {
            TaskName = "CollectOffice365ActiveDirectory - DomainUser";
            XPathExpression = "outputArgs/DomainUser";
            TaskNameAttribute = "CollectOffice365ActiveDirectory";
            TaskId = new Guid("095A7A23-7EDD-47DF-881A-60BD07EF309C");
        }

        public override string GetPath()
        {
            try
            {
                var node = LatestResults.XPathSelectElement(XPathExpression);
                string objectGuid = GetAttributeValue(node, "DomainGuid", true);
                // Items are keyed per user by ObjectGuid, while the file that holds them is chosen
                // per domain, e.g. <cache folder>\<TaskId>-<DomainGuid>.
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
