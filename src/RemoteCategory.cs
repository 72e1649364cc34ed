/*
 * Flag subset whose values match the first five entries of Capabilities.
 */
using System;

namespace PolicyExecutor
{
    [Flags()]
    public enum RemoteCategory { NONE = 0, Office365 = 1, SSH = 2, WOL = 4, TELNET = 8 }
}
