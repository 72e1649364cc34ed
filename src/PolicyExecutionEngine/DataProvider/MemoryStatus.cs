/*
 * Declares an empty type that holds no state and has no behaviour.
 */
namespace PolicyExecutionEngine.DataProvider
{
    class MemoryStatus
    {
        public MemoryStatus()
        {
        }
    }
}
