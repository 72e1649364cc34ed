/*
 * Cache handler for DomainGroup elements under outputArgs, keyed by each item's ObjectGuid
 * attribute and reused by the Office 365 DomainGroup handler.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache.CollectActiveDirectoryUsers
{
    public class DomainGroup : BaseCacheHandler
    {
        public DomainGroup() :
            base("outputArgs/DomainGroup", 
                "CollectADUsers", 
                "CollectActiveDirectoryUsers - DomainGroup",
                new Guid("C56033FA-4C7B-435C-A563-BF2F7B0DEA4A"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                // Unlike its sibling handlers, this getter has no try block around building the
                // selector.
                return item => GetAttributeValue(item, "ObjectGuid", true);
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
}
