/*
 * Cache handler for Organization elements under outputArgs, keyed by each item's Guid attribute,
 * the same attribute that MailBox puts first in its key.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache.CollectExchangeMailBoxes
{
    public class Organization : BaseCacheHandler
    {
        public Organization() :
            base("outputArgs/Organization", 
                "CollectExchangeMailboxes", 
                "CollectExchangeMailBoxes - Organization",
                new Guid("73A18EB2-F9B4-4673-9886-C12657DEB2C2"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Only Guid is read, so two Organization items with equal Guid values share a
                    // key whatever else they hold, e.g. o1 for both.
                    return item => GetAttributeValue(item, "Guid", true);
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
