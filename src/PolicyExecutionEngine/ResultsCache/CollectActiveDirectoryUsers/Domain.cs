/*
 * Cache handler for Domain elements under outputArgs that keys each item by its ObjectGUID
 * attribute; the Office 365 Domain handler derives from it and keeps this key.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache.CollectActiveDirectoryUsers
{
    public class Domain : BaseCacheHandler
    {
        public Domain() :
            base("outputArgs/Domain", 
                "CollectADUsers", 
                "CollectActiveDirectoryUsers - Domain",
                new Guid("AB5F09CD-1C7C-4901-A19D-39F26F5839F5"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // The attribute name is spelled ObjectGUID here, while DomainGroup and
                    // DomainUser ask for ObjectGuid.
                    return item => GetAttributeValue(item, "ObjectGUID", true);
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
