/*
 * Marks a result entry as added, updated or deleted.
 */
namespace PolicyExecutionEngine.ResultsCache
{
    public enum ResultState
    {
        Added,
        Updated,
        Deleted
    }
}
