/*
 * Reuses the Active Directory Domain handler's XPath and ObjectGUID key, overwrites its task name,
 * name attribute and TaskId after the base constructor has run, and names its cache file after the
 * first Domain element's ObjectGUID.
 */
using System;
using System.Xml.XPath;

namespace PolicyExecutionEngine.ResultsCache.CollectOffice365ActiveDirectory
{
    public class Domain : ResultsCache.CollectActiveDirectoryUsers.Domain
    {
        public Domain()
            : base()
        {
            TaskName = "CollectOffice365ActiveDirectory - Domain";
            XPathExpression = "outputArgs/Domain";
            TaskNameAttribute = "CollectOffice365ActiveDirectory";
            TaskId = new Guid("2548FD72-A038-405E-B12F-0BA6EE2FBEF3");
        }

        public override string GetPath()
        {
            try
            {
                var node = LatestResults.XPathSelectElement(XPathExpression);
                string objectGuid = GetAttributeValue(node, "ObjectGUID", true);
                // E.g. <cache folder>\<TaskId>-<ObjectGUID>, with TaskId in the lowercase dashed
                // form that Guid.ToString gives; Cache then appends the run ticks as the
                // extension.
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
