/*
 * Three kinds of data value: text, number and date-time.
 */
using System;

namespace PolicyExecutor
{
    public enum DataType
    {
        String,
        Number,
        DateTime
    }
}
