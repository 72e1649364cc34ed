/*
 * Callbacks for showing a coloured message and for reporting an exception object.
 */
using System;

namespace PolicyExecutionEngine
{
    public interface IScriptEvents
    {
        void OnDisplayMessage(string strColor, string strData);
        void OnException(Object e);
    }
}
