/*
 * Cache handler for GVEvents elements under outputArgs; it passes Audit as both its second and
 * third base arguments and marks itself DoNotCache.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache
{
    public class Audit : BaseCacheHandler
    {
        public Audit() :
            base("outputArgs/GVEvents", 
                "Audit", 
                "Audit",
                new Guid("C4197A3E-D5DB-4C1F-89F8-37EADAFAB747"))
        {
            // Set in the constructor, so each instance that Cache.ProcessResults creates carries
            // the flag.
            DoNotCache = true;
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
}
