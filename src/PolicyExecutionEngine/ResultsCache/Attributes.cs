/*
 * Cache handler for attribute elements found at task/outputArgs/attribute; it passes an empty
 * string as its second base argument and keys each item by its name attribute.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache
{
    public class Attributes : BaseCacheHandler
    {
        public Attributes() :
            base("task/outputArgs/attribute",
                "",
                "Attributes",
                new Guid("EEC9DCA9-3BE0-4E19-AD00-1C0F2A7FF0B7"))
        {
        }

        public override Func<XElement, string> KeySelector
        {
            get
            {
                try
                {
                    // Items whose name attributes are equal get equal keys, whatever their other
                    // attributes hold.
                    return item => GetAttributeValue(item, "name", true);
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
