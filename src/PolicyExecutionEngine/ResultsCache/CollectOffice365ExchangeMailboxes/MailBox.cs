/*
 * Reuses the Exchange MailBox handler's XPath and its Guid plus OrganizationGuid key with its own
 * task name, name attribute and TaskId, and keeps one cache file per OrganizationGuid.
 */
using System;
using System.Xml.XPath;

namespace PolicyExecutionEngine.ResultsCache.CollectOffice365ExchangeMailboxes
{
    public class MailBox : ResultsCache.CollectExchangeMailBoxes.MailBox
    {
        /// <summary>
        /// No base call is written, but the parameterless base constructor still runs first, so
        /// these assignments come after it.
        /// </summary>
        public MailBox()
        {
            TaskName = "CollectOffice365ExchangeMailboxe - MailBox";
            XPathExpression = "outputArgs/Mailbox";
            TaskNameAttribute = "CollectOffice365ExchangeMailboxes";
            TaskId = new Guid("96FE0B35-5E21-49F4-90B3-1B2BD208960B");
        }

        public override string GetPath()
        {
            try
            {
                var node = LatestResults.XPathSelectElement(XPathExpression);
                string objectGuid = GetAttributeValue(node, "OrganizationGuid", true);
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
