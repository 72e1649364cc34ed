/*
 * Holds fixed error message strings, each starting with " *** ERROR:", for reporting
 * initialization and credential input failures.
 */
namespace PolicyExecutionEngine
{
    class ExecutionEngineErrors
    {
        public const string DATAPROVIDER_INITALIZED_FAILED = " *** ERROR: Initialized failed.";
        public const string NULL_PASSWORD = " *** ERROR: password cannot be null.";
        public const string INVALID_CUSTOMER_ID = " *** ERROR: customer ID can not be negative.";
        public const string NULL_USER_NAME = " *** ERROR: user name cannot be null.";
    }
}
