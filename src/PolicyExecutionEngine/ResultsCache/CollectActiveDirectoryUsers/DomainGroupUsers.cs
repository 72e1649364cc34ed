/*
 * Cache handler for Group_Users elements under outputArgs, using the same three-attribute key as
 * DomainGroupGroups; the Office 365 DomainGroupUsers handler inherits it.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache.CollectActiveDirectoryUsers
{
    public class DomainGroupUsers : BaseCacheHandler
    {
        public DomainGroupUsers() :
            base("outputArgs/Group_Users", 
                "CollectADUsers", 
                "CollectActiveDirectoryUsers - DomainGroupUser", 
                new Guid("A3148E0C-5B05-4909-884C-5A060FE0ED43"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // DomainGuid, GroupGuid and MemberGuid are joined in that order with no
                    // separator, e.g. d1, g2 and u3 give d1g2u3, so the order of the parts
                    // matters.
                    return item => GetAttributeValue(item, "DomainGuid", true) +
                        GetAttributeValue(item, "GroupGuid", true) + 
                        GetAttributeValue(item, "MemberGuid", true);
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
