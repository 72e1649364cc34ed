/*
 * Configures a cache handler for PrileFenEvent results under outputArgs/object with caching turned
 * off. GetDifferences therefore passes current results through without comparing, and the unset
 * KeySelector is never needed.
 */
using System;
using System.Xml.Linq;

namespace PolicyExecutionEngine.ResultsCache
{
    public class PrileFenEvent : BaseCacheHandler
    {
        public PrileFenEvent()
            : base("outputArgs/object", "PrileFenEvent", "PrileFenEvent", new Guid("D3120DD8-62F4-4685-9044-46F157930BD4"))
        {
            DoNotCache = true;
        }

        public override Func<XElement, string> KeySelector { get; set; }
    }
}
