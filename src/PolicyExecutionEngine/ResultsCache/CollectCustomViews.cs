/*
 * Cache handler for object elements under outputArgs, the same path that CollectDriveDetails and
 * CollectNetworkDetails use; it passes CustomViewActivity as its second argument and is marked
 * DoNotCache.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache
{
    public class CollectCustomViews : BaseCacheHandler
    {
        public CollectCustomViews() :
            base("outputArgs/object", 
                "CustomViewActivity", 
                "CollectCustomViews",
                new Guid("7BE9143E-4792-49F9-8F54-A4A4C4794A1D"))
        {
            // Set at construction, so every instance carries it.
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
