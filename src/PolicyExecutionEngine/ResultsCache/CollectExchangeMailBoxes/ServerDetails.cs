/*
 * Cache handler for ServerDetails elements under outputArgs, keyed by each item's OrganizationGuid
 * attribute.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache.CollectExchangeMailBoxes
{
    public class ServerDetails : BaseCacheHandler
    {
        public ServerDetails() :
            base("outputArgs/ServerDetails", 
                "CollectExchangeMailboxes", 
                "CollectExchangeMailBoxes - ServerDetails",
                new Guid("3B3CCF30-68DC-4DD0-9019-3DC63BE5E9F1"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // The key has no server attribute, so every ServerDetails item with the same
                    // OrganizationGuid gets the same key; e.g. two servers under organization o1
                    // both map to o1.
                    return item => GetAttributeValue(item, "OrganizationGuid", true);
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat("KeySelector: {0}", ex.Message);
                    throw;
                }
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
}
