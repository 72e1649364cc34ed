/*
 * Declares an internal class holding only an empty constructor.
 */
namespace PolicyExecutionEngine.PolicyExecutor.Conditionals
{
    using GVCommon;
    using System.Activities;

    class MailboxExists
    {
        public MailboxExists()
        {
        }

    }
}
