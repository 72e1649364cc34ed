/*
 * Cache handler for object elements under outputArgs that keys each item by its Label and
 * TotalSpace attributes joined together.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache
{
    public class CollectDriveDetails : BaseCacheHandler
    {
        public CollectDriveDetails() :
            base("outputArgs/object",
                "CollectDriveDetails",
                "CollectDriveDetails",
                new Guid("F353D6C1-A3EC-48DA-8F7F-25F22A6F719B"))
        {
            
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // The two values are concatenated with no separator, e.g. Label C: and
                    // TotalSpace 500 give C:500, so a changed TotalSpace gives the same drive a
                    // new key.
                    return item => GetAttributeValue(item, "Label", true) + GetAttributeValue(item, "TotalSpace", true);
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
