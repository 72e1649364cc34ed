/*
 * Cache handler for DomainUser elements under outputArgs, keyed by each item's ObjectGuid
 * attribute; the Office 365 DomainUser handler inherits this key but chooses its own file path.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache.CollectActiveDirectoryUsers
{
    public class DomainUser : BaseCacheHandler
    {
        public DomainUser() :
            base("outputArgs/DomainUser", 
            "CollectADUsers", 
            "CollectActiveDirectoryUsers - DomainUser",
            new Guid("315A5CB3-4DF2-477F-A829-DE623013F777"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Each ObjectGuid value gives one key, so two items with the same value share
                    // a key.
                    return item => GetAttributeValue(item, "ObjectGuid", true);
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
