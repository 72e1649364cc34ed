/*
 * Exception type with the three usual constructors, each passing its message and inner exception
 * straight to System.Exception.
 */
using System;

namespace PolicyExecutionEngine
{
    public class PolicyNotFoundException : Exception
    {
        public PolicyNotFoundException()
        {
            
        }

        public PolicyNotFoundException(string message) : base(message)
        {
        }
    
        public PolicyNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
