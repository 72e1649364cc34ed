/*
 * Adds a Clone extension that returns a new list holding a Clone of each mapping, in the same
 * order.
 */
namespace PolicyExecutionEngine.PolicyExecutor.CustomViews
{
    using System.Collections.Generic;

    public static class ArgumentMappingsExtensions
    {
        public static List<ArgumentMapping> Clone(this IList<ArgumentMapping> argumentMappings)
        {
            var returnValue = new List<ArgumentMapping>();
            // A null list or a null element throws NullReferenceException.
            foreach (var argumentMapping in argumentMappings)
            {
                returnValue.Add((ArgumentMapping)argumentMapping.Clone());
            }
            return returnValue;
        }
    }
}
