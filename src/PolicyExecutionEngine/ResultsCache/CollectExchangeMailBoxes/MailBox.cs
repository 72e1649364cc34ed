/*
 * Cache handler for Mailbox elements under outputArgs, keyed by the Guid attribute together with
 * OrganizationGuid; the Office 365 MailBox handler inherits this key.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache.CollectExchangeMailBoxes
{
    public class MailBox : BaseCacheHandler
    {
        public MailBox() :
            base("outputArgs/Mailbox", 
                "CollectExchangeMailboxes", 
                "CollectExchangeMailBoxes - MailBox",
                new Guid("63F2C622-6920-449D-A94E-DE6729BC7885"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Guid comes first, then OrganizationGuid, with no separator, e.g. m1 and o1
                    // give m1o1, so the same Guid under two organizations yields two keys.
                    return item => GetAttributeValue(item, "Guid", true) +
                        GetAttributeValue(item, "OrganizationGuid", true);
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
