/*
 * Defines five exception types as nested classes of one container class, so callers name them as
 * PolicyExecutorExceptions.StartParametersInvalidException and so on. None adds fields or behavior
 * to Exception. Each offers the usual three constructors, so a thrower can give no text, a
 * message, or a message plus the low-level exception that caused it, kept as InnerException.
 */
using System;

namespace PolicyExecutor
{
    /// <summary>
    /// Holds no members of its own and serves only as a naming scope for the nested types.
    /// </summary>
    public class PolicyExecutorExceptions
    {
        /// <summary>
        /// StartParametersInvalidException - 
        /// The PolicyExecution was not provided the required StartParameters
        /// </summary>
        public class StartParametersInvalidException : Exception
        {
            /// <summary>
            /// Leaves Message to the default text supplied by Exception.
            /// </summary>
            public StartParametersInvalidException()
            { 
            }

            public StartParametersInvalidException(string message) : base(message) { }
            /// <summary>
            /// Keeps the causing exception as InnerException, so its stack trace survives the wrap.
            /// </summary>
            public StartParametersInvalidException(string message, Exception innerException) : base(message, innerException) { }
        }


        /// <summary>
        /// ImpersonationFailedException - 
        /// BaseProcess failed due toi failed impersonation
        /// </summary>
        public class ImpersonationFailedException : Exception
        {
            public ImpersonationFailedException() { }

            public ImpersonationFailedException(string message) : base(message) { }
            public ImpersonationFailedException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// Like the others, carries no data; catch blocks tell these apart by type only.
        /// </summary>
        public class PolicyRequiresImpersonationException : Exception
        {
            public PolicyRequiresImpersonationException() { }

            public PolicyRequiresImpersonationException(string message) : base(message) { }
            public PolicyRequiresImpersonationException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// UserCannotImpersonateException - 
        /// BaseProcess failed due to incorrect rights to Impersonate
        /// </summary>
        public class UserCannotImpersonateException : Exception
        {
            public UserCannotImpersonateException() { }

            public UserCannotImpersonateException(string message) : base(message) { }
            public UserCannotImpersonateException(string message, Exception innerException) : base(message, innerException) { }
        }

        public class PowerShellVersionException : Exception
        {
            public PowerShellVersionException() { }

            public PowerShellVersionException(string message) : base(message) { }
            public PowerShellVersionException(string message, Exception innerException) : base(message, innerException) { }
        }
    }
}
