/*
 * Reuses the CollectExchangeMailBoxes Organization handler for the Office 365 mailbox task. It
 * changes only the task name, XPath, task attribute name and Guid in the constructor, and it
 * overrides GetPath.
 */
using PolicyExecutionEngine.ResultsCache.CollectExchangeMailBoxes;
using System;
using System.Xml.XPath;
using log4net;

namespace PolicyExecutionEngine.ResultsCache.CollectOffice365ExchangeMailboxes
{
    public class Organization : CollectExchangeMailBoxes.Organization
    {
        public Organization()
        {
            TaskName = "CollectOffice365ExchangeMailboxes - Organization";
            XPathExpression = @"outputArgs/Organization";
            TaskNameAttribute = "CollectOffice365ExchangeMailboxes";
            TaskId = new Guid("5889A58A-3FD5-4805-9262-7341BDC98253");
        }

        public override string GetPath()
        {
            try
            {
                var workflowId = this.LatestResults.XPathSelectElement(XPathExpression).GetAttributeValue("Guid", true);
                // The path is the cache folder, a backslash, the task Guid in lowercase hyphenated
                // form, a dash and the Guid attribute of the first Organization element, so each
                // workflow gets its own path.
                return string.Format(@"{0}\{1}-{2}", Cache.GetFolderPath(), this.TaskId, workflowId);
            }
            catch (Exception exception)
            {
                logger.ErrorFormat("KeySelector: {0}", exception.Message);
                // Logs the message, then rethrows with the original stack trace.
                throw;
            }
        }
    }
}
