/*
 * Reuses the Active Directory DomainGroupGroups handler's XPath and three-part key with its own
 * task name, name attribute and TaskId, and stores results in a file named after a DomainGuid.
 */
using System;
using System.Xml.XPath;

namespace PolicyExecutionEngine.ResultsCache.CollectOffice365ActiveDirectory
{
    public class DomainGroupGroups : ResultsCache.CollectActiveDirectoryUsers.DomainGroupGroups
    {
        public DomainGroupGroups()
            : base()
        {
            TaskName = "CollectOffice365ActiveDirectory - DomainGroupGroups";
            XPathExpression = "outputArgs/Group_Groups";
            TaskNameAttribute = "CollectOffice365ActiveDirectory";
            TaskId = new Guid("5DCACA24-6BB5-4216-8ADD-832936D7EC88");
        }

        public override string GetPath()
        {
            try
            {
                var node = LatestResults.XPathSelectElement(XPathExpression);
                string objectGuid = GetAttributeValue(node, "DomainGuid", true);
                // E.g. <cache folder>\<TaskId>-<DomainGuid of the first Group_Groups element in
                // LatestResults>; SaveLatestResults and ReadFile add the ticks extension.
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
