/*
 * Takes a value through SetValue and renders it as XML or as indented text.
 */
using System;

namespace PolicyExecutor
{
    public interface IResultsFormatter
    {
        string ToXml();
        string ToText(int indent);
        void SetValue(Object val);
    }
}
