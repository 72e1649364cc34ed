/*
 * Flag levels; All is 1|4|8|32|64, which is 109, so it tests true for every listed level.
 */
using System;

namespace PolicyExecutor
{
    [Flags()]
    public enum WindowsAuditRuleLevel
    {
        Information = 1,
        Warning = 4,
        Error = 8,
        SuccessAudit = 32,
        FailureAudit = 64,
        All = (Information | Warning | Error | SuccessAudit | FailureAudit)
    }
}
