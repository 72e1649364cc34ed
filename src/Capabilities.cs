/*
 * Flag values are distinct powers of two, so they combine with bitwise OR; SSH | WOL gives 6.
 */
using System;

namespace PolicyExecutor
{
    [Flags()]
    public enum Capabilities { NONE = 0, OFFICE365 = 1, SSH = 2, WOL = 4, TELNET = 8, HYPERV = 16, EXCHANGE_64 = 32, EXCHANGE_32 = 64, SHAREPOINT = 128, VMWARE = 256, WEBSPHEREMQ = 512, IIS = 1024 };
}
