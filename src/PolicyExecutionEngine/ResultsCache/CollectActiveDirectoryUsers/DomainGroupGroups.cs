/*
 * Cache handler for Group_Groups elements under outputArgs, where three attributes together
 * identify one item; the Office 365 DomainGroupGroups handler inherits this key.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache.CollectActiveDirectoryUsers
{
    public class DomainGroupGroups : BaseCacheHandler
    {
        public DomainGroupGroups() :
            base("outputArgs/Group_Groups", 
                "CollectADUsers", 
                "CollectActiveDirectoryUsers - DomainGroupGroup",
                new Guid("4718C2AC-4A1E-4C96-A728-C971DE4026E6"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Concatenates DomainGuid, GroupGuid and MemberGuid with no separator, e.g.
                    // d1, g1 and m1 give d1g1m1, so the same member under another group gets a
                    // different key.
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
