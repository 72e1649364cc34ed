/*
 * Cache handler for object elements under outputArgs, keyed by each item's Adapter attribute
 * alone.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache
{
    public class CollectNetworkDetails : BaseCacheHandler
    {
        public CollectNetworkDetails() :
            base("outputArgs/object",
                "CollectNetworkDetails",
                "CollectNetworkDetails",
                new Guid("E557FCF6-00E4-4F1F-BC4D-7AF8C98B67F1"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Two items with the same Adapter value share a key even when every other
                    // attribute differs, and an item whose Adapter changes gets a new key.
                    return item => GetAttributeValue(item, "Adapter", true);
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
